/*
 * Defines AutoMapper maps from the Timbres and Characters entities to the DTOs imported here, with
 * no member-list validation. The three Characters maps that carry Config rebuild it from the JSON
 * string stored in ConfigSerialize, while the page response map copies matching members only.
 */
using AutoMapper;
using QuaviNia.XTime.AICharacter.Character;
using QuaviNia.XTime.AICharacter.Character.Admin.Dtos;
using QuaviNia.XTime.AICharacter.Character.Dtos;

namespace QuaviNia.XTime.AICharacter;

public class AICharacterAdminApplicationAutoMapperProfile : Profile
{
    public AICharacterAdminApplicationAutoMapperProfile()
    {
        CreateMap<Timbres, TimbresDto>(MemberList.None);
        CreateMap<Timbres, TimbresCreateResponseDto>(MemberList.None);
        // A null ConfigSerialize yields a null Config; any other string is parsed by
        // Newtonsoft.Json into a CharactersConfigDto each time the map runs.
        CreateMap<Characters, CharactersDto>(MemberList.None)
            .ForMember(x => x.Config, 
                opt => opt.MapFrom(s => s.ConfigSerialize == null ? null : 
                    Newtonsoft.Json.JsonConvert.DeserializeObject<CharactersConfigDto>(s.ConfigSerialize)));
        CreateMap<Characters, CharactersCreateResponseDto>(MemberList.None)
            .ForMember(x => x.Config, 
                opt => opt.MapFrom(s => s.ConfigSerialize == null ? null : 
                    Newtonsoft.Json.JsonConvert.DeserializeObject<CharactersConfigDto>(s.ConfigSerialize)));
        CreateMap<Characters, CharactersUpdateResponseDto>(MemberList.None)
            .ForMember(x => x.Config, 
                opt => opt.MapFrom(s => s.ConfigSerialize == null ? null : 
                    Newtonsoft.Json.JsonConvert.DeserializeObject<CharactersConfigDto>(s.ConfigSerialize)));
        CreateMap<Characters, CharactersPageResponseDto>(MemberList.None);
    }
}
