/*
 * Application service for one user's character settings, covering single lookup, create, update,
 * delete and a filtered paged list. Every lookup by id, and the paged list, match only rows whose
 * UserId equals the current user. A missing or foreign id raises DataNotExistsErrorException.
 * Create and update build the entity through CharacterSettingsManager. The list joins settings to
 * characters and can narrow by status, character type, keyword and category.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using QuaviNia.XTime.AICharacter.Character.App.Dtos;
using QuaviNia.XTime.AICharacter.Character.Manager;
using QuaviNia.XTime.Enum;
using QuaviNia.XTime.Site.Exceptions;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.AICharacter.Character
{
    /// <summary>
    /// SK智能体角色设置表应用服务类
    /// </summary>
    public class CharacterSettingsAppService : AICharacterAppService, ICharacterSettingsAppService
    {
        /// <summary>
        /// The characters repository serves two purposes: attaching character details to a single
        /// setting, and joining characters to settings in the paged list.
        /// </summary>
        private readonly ICharactersRepository _charactersRepository;
        private readonly CharacterSettingsManager _characterSettingsManager;
        private readonly ICharacterCategoriesRepository _characterCategoriesRepository;
        private readonly CharacterCategoriesManager _characterCategoriesManager;
        private readonly ICharacterSettingsRepository _characterSettingsRepository;
        public CharacterSettingsAppService(ICharactersRepository charactersRepository, CharacterSettingsManager characterSettingsManager, ICharacterCategoriesRepository characterCategoriesRepository, CharacterCategoriesManager characterCategoriesManager, ICharacterSettingsRepository characterSettingsRepository)
        {
            _charactersRepository = charactersRepository;
            _characterSettingsManager = characterSettingsManager;
            _characterCategoriesRepository = characterCategoriesRepository;
            _characterCategoriesManager = characterCategoriesManager;
            _characterSettingsRepository = characterSettingsRepository;
        }

        public async Task<CharacterSettingsDto> SelectAsync(System.Guid id)
        {
            // The filter uses both the id and the current user, so a setting owned by another user
            // is reported as not existing, the same as a missing one.
            var model = await _characterSettingsRepository.FirstOrDefaultAsync(x => x.Id == id && x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (model is null) throw new DataNotExistsErrorException(nameof(id));
            var dto = ObjectMapper.Map<CharacterSettings, CharacterSettingsDto>(model);
            // The character lookup is optional here: if the referenced character is gone, the
            // setting is still returned and this code does not set dto.Character.
            var character = await _charactersRepository.FirstOrDefaultAsync(_ => _.Id == model.CharacterId).ConfigureAwait(false);
            if (character != null)
            {
                dto.Character = ObjectMapper.Map<Characters, CharactersDto>(character);
            }
            return dto;
        }

        /// <summary>
        /// 创建SK智能体角色设置表
        /// </summary>
        /// <returns></returns>
        public async Task<CharacterSettingsCreateResponseDto> InsertAsync(CharacterSettingsCreateDto input)
        {
            // The owner is the current user; CurrentUser.Id.Value throws if there is no user id.
            // Status is always Enable on creation, whatever the input holds. The manager builds
            // the entity, the repository inserts it, and the response is mapped from the inserted
            // entity.
            var model = await _characterSettingsManager.CreateAsync(input.CharacterId, input.TimbreId, input.SpeedOfSpeech, input.Tone, input.Volume, CurrentUser.Id.Value, input.UserNickName, input.SystemNickName, input.UserPrompt, input.SystemPromt, Status.Enable, 0).ConfigureAwait(false);
            model = await _characterSettingsRepository.InsertAsync(model).ConfigureAwait(false);
            return ObjectMapper.Map<CharacterSettings, CharacterSettingsCreateResponseDto>(model);
        }
        /// <summary>
        /// 修改SK智能体角色设置表
        /// </summary>
        /// <returns></returns>
        public async Task<CharacterSettingsUpdateResponseDto> UpdateAsync(Guid id, CharacterSettingsUpdateDto input)
        {
            // This is the same owner-scoped lookup as SelectAsync, so updating another user's
            // setting fails with the not-exists error.
            var model = await _characterSettingsRepository.FirstOrDefaultAsync(x => x.Id == id && x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (model is null) throw new DataNotExistsErrorException(nameof(id));
            // CharacterId is not passed to the manager, so an update cannot move a setting to
            // another character. Status comes from the input instead of being forced to Enable.
            model = await _characterSettingsManager.UpdateAsync(model, input.TimbreId, input.SpeedOfSpeech, input.Tone, input.Volume, input.UserNickName, input.SystemNickName, input.UserPrompt, input.SystemPromt, input.Status, 0).ConfigureAwait(false);
            return ObjectMapper.Map<CharacterSettings, CharacterSettingsUpdateResponseDto>(model);
        }
        /// <summary>
        /// 删除SK智能体角色设置表
        /// </summary>
        /// <returns></returns>
        public async Task DeleteAsync(Guid id)
        {
            var model = await _characterSettingsRepository.FirstOrDefaultAsync(x => x.Id == id && x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (model is null) throw new DataNotExistsErrorException(nameof(id));
            // Deletion is by id alone, and the owner-scoped lookup above ensures that id belongs
            // to the caller.
            await _characterSettingsRepository.DeleteAsync(x => x.Id == model.Id).ConfigureAwait(false);
        }


        /// <summary>
        /// 分页列表
        /// </summary>
        /// <returns></returns>
        public virtual async Task<PagedResultDto<CharacterSettingsPageResponseDto>> GetPageAsync(CharacterSettingsPageRequestDto input)
        {
            // The request's page size becomes MaxResultCount, and its skip count becomes SkipCount
            // for PageBy below.
            var pagedInput = new PagedAndSortedResultRequestDto { MaxResultCount = input.PageSize, SkipCount = input.GetSkipCount() };
            var characters = await _charactersRepository.GetQueryableAsync().ConfigureAwait(false);
            var categories = await _characterCategoriesRepository.GetQueryableAsync().ConfigureAwait(false);
            var characterSettings = await _characterSettingsRepository.GetQueryableAsync().ConfigureAwait(false);
            // This is an inner join, so settings whose character no longer exists drop out of both
            // the list and the count, unlike in SelectAsync.
            var query = characterSettings
                .Join(characters,
                    characterSetting => characterSetting.CharacterId,
                    character => character.Id,
                    (characterSetting, character) => new { characterSetting, character })
                .Where(h => h.characterSetting.UserId == CurrentUser.Id)
                .Select(h => new { h.character, h.characterSetting })
                .WhereIf(input.Status.HasValue, x => x.characterSetting.Status == input.Status)
                .WhereIf(input.Type.HasValue, x => x.character.Type == input.Type)
                .WhereIf(!string.IsNullOrEmpty(input.Keyword), x => x.characterSetting.SystemNickName.Contains(input.Keyword.Trim()));
            // A null or empty CategoryId means no category filter.
            if (input.CategoryId != null && input.CategoryId != System.Guid.Empty)
            {
                // ToList runs the category query at once and holds the matching character ids in
                // memory. For example, a category linked to characters A and B keeps only settings
                // whose character is A or B.
                var categoryCharacterIds = categories.Where(x => x.CategoryId.Equals(input.CategoryId)).Select(x => x.CharacterId).ToList();
                query = query.Where(x => categoryCharacterIds.Contains(x.character.Id));
            }
            // The count is taken before paging, so it covers every filtered row. For example, 23
            // matches with page size 10 give a totalCount of 23 and at most 10 items.
            var totalCount = query.Count();//总条数
            // The projection reads only the listed setting and character fields, not whole
            // entities.
            var list = query.PageBy(pagedInput).Select(x => new CharacterSettingsPageResponseDto()
            {
                Id = x.characterSetting.Id,
                Status = x.characterSetting.Status,
                SystemNickName = x.characterSetting.SystemNickName,
                UserNickName = x.characterSetting.UserNickName,
                Character = new CharacterSettingsPageResponseDtoCharacter
                {
                    Id = x.character.Id,
                    Synopsis = x.character.Synopsis,
                    Thumb = x.character.Thumb,
                    Title = x.character.Title
                }
            }).ToList();
            return new PagedResultDto<CharacterSettingsPageResponseDto>(totalCount, list);
        }
    }
}
