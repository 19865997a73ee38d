/*
 * Application-service contracts in two tiers. Admin services use Admin.Dtos types and user
 * services use App.Dtos types; the two are aliased here because both namespaces define classes
 * with the same names. Most services pair single-item Select, Insert, Update and Delete calls with
 * a paged list that returns ABP's PagedResultDto.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using AdminDtos = QuaviNia.XTime.AICharacter.Character.Admin.Dtos;
using AppDtos = QuaviNia.XTime.AICharacter.Character.App.Dtos;

namespace QuaviNia.XTime.AICharacter.Character;

public interface ICharactersAdminAppService
{
    Task<AdminDtos.CharactersDto> SelectAsync(Guid id);
    Task<AdminDtos.CharactersCreateResponseDto> InsertAsync(AdminDtos.CharactersCreateDto input);
    Task<AdminDtos.CharactersUpdateResponseDto> UpdateAsync(Guid id, AdminDtos.CharactersUpdateDto input);
    Task DeleteAsync(Guid id);
    Task<PagedResultDto<AdminDtos.CharactersPageResponseDto>> GetPageAsync(AdminDtos.CharactersPageRequestDto input);
}

/// <summary>
/// The user-side character service has the same shape as the admin one, but its inputs cannot set
/// ModelName, Sort or a Type filter.
/// </summary>
public interface ICharactersAppService
{
    Task<AppDtos.CharactersDto> SelectAsync(Guid id);
    Task<AppDtos.CharactersCreateResponseDto> InsertAsync(AppDtos.CharactersCreateDto input);
    Task<AppDtos.CharactersUpdateResponseDto> UpdateAsync(Guid id, AppDtos.CharactersUpdateDto input);
    Task DeleteAsync(Guid id);
    Task<PagedResultDto<AppDtos.CharactersPageResponseDto>> GetPageAsync(AppDtos.CharactersPageRequestDto input);
}

public interface ICharacterSettingsAppService
{
    Task<AppDtos.CharacterSettingsDto> SelectAsync(Guid id);
    Task<AppDtos.CharacterSettingsCreateResponseDto> InsertAsync(AppDtos.CharacterSettingsCreateDto input);
    Task<AppDtos.CharacterSettingsUpdateResponseDto> UpdateAsync(Guid id, AppDtos.CharacterSettingsUpdateDto input);
    Task DeleteAsync(Guid id);
    Task<PagedResultDto<AppDtos.CharacterSettingsPageResponseDto>> GetPageAsync(AppDtos.CharacterSettingsPageRequestDto input);
}

/// <summary>
/// This interface declares no members, so nothing can be called through it.
/// </summary>
public interface ICharacterCategoriesAppService
{
}

/// <summary>
/// Timbre admin reads use GetAsync rather than SelectAsync, and UpdateAsync returns the create
/// response type.
/// </summary>
public interface ITimbresAdminAppService
{
    Task<AdminDtos.TimbresDto> GetAsync(Guid id);
    Task<PagedResultDto<AdminDtos.TimbresPageResponseDto>> GetPageAsync(AdminDtos.TimbresPageRequestDto input);
    Task<AdminDtos.TimbresCreateResponseDto> InsertAsync(AdminDtos.TimbresCreateDto input);
    Task<AdminDtos.TimbresCreateResponseDto> UpdateAsync(Guid id, AdminDtos.TimbresUpdateDto input);
    Task DeleteAsync(Guid id);
}

/// <summary>
/// Users can only list timbres; creating, changing and deleting them are admin operations.
/// </summary>
public interface ITimbresAppService
{
    Task<PagedResultDto<AppDtos.TimbresPageResponseDto>> GetPageAsync(AppDtos.TimbresPageRequestDto input);
}
