/*
 * Maps Characters, CharacterSettings and Timbres entities to DTOs from the App.Dtos and shared
 * Dtos namespaces, skipping AutoMapper member-list validation. Character maps that expose Config
 * deserialize it from the ConfigSerialize JSON, and the rest copy members by matching names.
 */
using AutoMapper;
using QuaviNia.XTime.AICharacter.Character;
using QuaviNia.XTime.AICharacter.Character.App.Dtos;
using QuaviNia.XTime.AICharacter.Character.Dtos;

namespace QuaviNia.XTime.AICharacter;

public class AICharacterApplicationAutoMapperProfile : Profile
{
    public AICharacterApplicationAutoMapperProfile()
    {
        // Config is null when ConfigSerialize is null; otherwise Newtonsoft.Json parses the string
        // into a CharactersConfigDto on every mapping.
        CreateMap<Characters, CharactersDto>(MemberList.None).ForMember(x => x.Config,
            opt => opt.MapFrom(s => s.ConfigSerialize == null
                ? null
                : Newtonsoft.Json.JsonConvert.DeserializeObject<CharactersConfigDto>(s.ConfigSerialize)));
        CreateMap<Characters, CharactersCreateResponseDto>(MemberList.None).ForMember(x => x.Config,
            opt => opt.MapFrom(s => s.ConfigSerialize == null
                ? null
                : Newtonsoft.Json.JsonConvert.DeserializeObject<CharactersConfigDto>(s.ConfigSerialize)));
        CreateMap<Characters, CharactersUpdateResponseDto>(MemberList.None).ForMember(x => x.Config,
            opt => opt.MapFrom(s => s.ConfigSerialize == null
                ? null
                : Newtonsoft.Json.JsonConvert.DeserializeObject<CharactersConfigDto>(s.ConfigSerialize)));
        // This map has no Config rule, so the page response gets only the members whose names
        // match the entity.
        CreateMap<Characters, CharactersPageResponseDto>(MemberList.None);
        CreateMap<CharacterSettings, CharacterSettingsDto>(MemberList.None);
        CreateMap<CharacterSettings, CharacterSettingsCreateResponseDto>(MemberList.None);
        CreateMap<CharacterSettings, CharacterSettingsUpdateResponseDto>(MemberList.None);
        CreateMap<Timbres, TimbresPageResponseDto>(MemberList.None);
    }
}
