/*
 * Application service that reads, creates, edits, deletes and pages character records for the
 * current user, and links each character to category ids through a separate join repository. The
 * managers build or modify entities, and the repositories persist them. Category links are written
 * after the character is saved so they can use its Id. Client-type characters belong to their
 * creator: the details call refuses another user's client character, and update and delete only
 * find records whose CreatorId matches the current user. Deletion is refused while a settings
 * record still references the character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviNia.XTime.AICharacter.Character;
using Microsoft.Extensions.Logging;
using QuaviNia.XTime.AICharacter.Character.Manager;
using QuaviNia.XTime.AICharacter.Character.App.Dtos;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Enums;
using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.AICharacter.Character
{
    /// <summary>
    /// 角色管理服务
    /// </summary>
    public class CharactersAppService : AICharacterAppService, ICharactersAppService
    {
        private readonly ICharactersRepository _charactersRepository;
        private readonly CharactersManager _charactersManager;
        private readonly ICharacterCategoriesRepository _characterCategoriesRepository;
        private readonly CharacterCategoriesManager _characterCategoriesManager;
        /// <summary>
        /// Used only by DeleteAsync, to check whether a character is still referenced before
        /// removing it.
        /// </summary>
        private readonly ICharacterSettingsRepository _characterSettingsRepository;
        private readonly ILogger<CharactersAppService> _logger;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="charactersRepository"></param>
        /// <param name="charactersManager"></param>
        /// <param name="characterCategoriesRepository"></param>
        /// <param name="characterCategoriesManager"></param>
        /// <param name="characterSettingsRepository"></param>
        /// <param name="logger"></param>
        public CharactersAppService(
            ICharactersRepository charactersRepository,
            CharactersManager charactersManager,
            ICharacterCategoriesRepository characterCategoriesRepository,
            CharacterCategoriesManager characterCategoriesManager,
            ICharacterSettingsRepository characterSettingsRepository,
            ILogger<CharactersAppService> logger)
        {
            _charactersRepository = charactersRepository;
            _charactersManager = charactersManager;
            _characterCategoriesRepository = characterCategoriesRepository;
            _characterCategoriesManager = characterCategoriesManager;
            _characterSettingsRepository = characterSettingsRepository;
            _logger = logger;
        }

        /// <summary>
        /// 获取角色详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<CharactersDto> SelectAsync(Guid id)
        {
            // The lookup is by id alone, and ownership is checked afterwards, so a missing record
            // and another user's client character raise different exceptions.
            var model = await _charactersRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
            if (model is null)
            {
                throw new DataNotExistsErrorException(nameof(id));
            }

            // Server characters can be read by anyone; Client characters only by the user whose id
            // is in CreatorId.
            if (model.Type == Enum.Characters.CharacterType.Client && model.CreatorId != CurrentUser.Id)
            {
                throw new Exceptions.CharacterCantUseErrorException(nameof(id));
            }

            var dto = ObjectMapper.Map<Characters, CharactersDto>(model);

            // ToList runs the link query synchronously on the queryable and collects every
            // category id linked to this character.
            var categories = (await _characterCategoriesRepository.GetQueryableAsync().ConfigureAwait(false))
                .Where(x => x.CharacterId == id)
                .Select(x => x.CategoryId).ToList();
            // When no links exist, dto.Categories keeps whatever value the mapper gave it instead
            // of being set here.
            if (categories != null && categories.Any())
            {
                dto.Categories = categories;
            }

            return dto;
        }

        /// <summary>
        /// 添加角色信息
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<CharactersCreateResponseDto> InsertAsync(CharactersCreateDto input)
        {
            // New characters are always created as Client type with sort 0. A fresh Guid string
            // goes in the position that UpdateAsync fills with ModelName, and the config object is
            // stored as a JSON string.
            var model = await _charactersManager.CreateAsync(input.ChannelId, input.Title, input.Thumb, input.Synopsis, GuidGenerator.Create().ToString(),
                Enum.Characters.CharacterType.Client, input.Status, 0, JsonHelper.SerializeObject(input.Config)).ConfigureAwait(false);

            // The entity returned by the insert provides the Id that the category links below
            // refer to.
            model = await _charactersRepository.InsertAsync(model).ConfigureAwait(false);

            if (input.Categories != null && input.Categories.Any())
            {
                var characterCategories = await _characterCategoriesManager.CreateAsync(model.Id, input.Categories).ConfigureAwait(false);
                // The true argument asks the repository to save the links immediately.
                await _characterCategoriesRepository.InsertManyAsync(characterCategories, true).ConfigureAwait(false);
            }

            return ObjectMapper.Map<Characters, CharactersCreateResponseDto>(model);
        }

        /// <summary>
        /// 根据ID编辑角色信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<CharactersUpdateResponseDto> UpdateAsync(Guid id, CharactersUpdateDto input)
        {
            // Filtering on CreatorId means both a missing id and a character owned by someone else
            // raise DataNotExistsErrorException.
            var model = await _charactersRepository.FirstOrDefaultAsync(x => x.Id == id && x.CreatorId == CurrentUser.Id).ConfigureAwait(false);
            if (model is null)
            {
                throw new DataNotExistsErrorException(nameof(id));
            }

            // ModelName, Type and Sort are carried over from the stored record. Only title, thumb,
            // synopsis, status and config come from the input.
            model = await _charactersManager.UpdateAsync(model, input.Title, input.Thumb, input.Synopsis, model.ModelName, model.Type,
                input.Status, model.Sort, JsonHelper.SerializeObject(input.Config)).ConfigureAwait(false);

            // Old links are deleted first and then the new set is inserted, so the category list
            // is replaced rather than merged. A null or empty list leaves the existing links
            // untouched.
            if (input.Categories != null && input.Categories.Any())
            {
                await _characterCategoriesRepository.DeleteDirectAsync(x => x.CharacterId == model.Id).ConfigureAwait(false);
                var characterCategories = await _characterCategoriesManager.CreateAsync(model.Id, input.Categories).ConfigureAwait(false);
                await _characterCategoriesRepository.InsertManyAsync(characterCategories, true).ConfigureAwait(false);
            }

            return ObjectMapper.Map<Characters, CharactersUpdateResponseDto>(model);
        }

        /// <summary>
        /// 根据ID删除角色信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task DeleteAsync(Guid id)
        {
            var model = await _charactersRepository.FirstOrDefaultAsync(x => x.Id == id && x.CreatorId == CurrentUser.Id).ConfigureAwait(false);
            if (model is null)
            {
                throw new DataNotExistsErrorException(nameof(id));
            }

            // The presence of any settings row for this character is enough to block deletion.
            var settings = await _characterSettingsRepository.FirstOrDefaultAsync(x => x.CharacterId == model.Id).ConfigureAwait(false);
            if (settings != null)
            {
                // 当前角色已配置，请先删除配置信息
                throw new Exceptions.CharacterInUseErrorException(model.Title);
            }

            await _charactersRepository.DeleteAsync(x => x.Id == model.Id).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取角色列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task<PagedResultDto<CharactersPageResponseDto>> GetPageAsync(CharactersPageRequestDto input)
        {
            // Converts the page-number request into ABP's skip/take form for PageBy.
            var pagedAndSortedResultRequestDto = new PagedAndSortedResultRequestDto()
            {
                MaxResultCount = input.PageSize,
                SkipCount = input.GetSkipCount()
            };

            var characterQuery = await _charactersRepository.GetQueryableAsync().ConfigureAwait(false);
            var categoryQuery = await _characterCategoriesRepository.GetQueryableAsync().ConfigureAwait(false);

            // Results are limited to one channel, and then to enabled Server characters plus the
            // caller's own Client characters. The optional Status filter narrows this further, so
            // asking for disabled items can only return the caller's own Client characters. The
            // keyword is trimmed and matched as a substring of Title.
            var query = characterQuery
                .Where(character => character.ChannelId == input.ChannelId)
                .Where(x => (x.Type == Enum.Characters.CharacterType.Server && x.Status == EnableDisable.Enable) || (x.Type == Enum.Characters.CharacterType.Client && x.CreatorId == CurrentUser.Id)) // 系统角色只返回启用的，用户角色只返回自己创建的
                .WhereIf(input.Status.HasValue, x => x.Status == input.Status)
                .WhereIf(!string.IsNullOrEmpty(input.Keyword), x => x.Title.Contains(input.Keyword.Trim()));

            // 支持不同分类的筛选
            if (input.CategoryId != null && input.CategoryId != Guid.Empty)
            {
                // The ids of characters in the category are loaded into memory first, then used as
                // a Contains filter on the character query.
                var categoryCharacterIds = categoryQuery
                    .Where(x => x.CategoryId.Equals(input.CategoryId))
                    .Select(x => x.CharacterId).ToList();
                query = query.Where(x => categoryCharacterIds.Contains(x.Id));
            }

            // The count is taken before paging so it covers all pages. For example, with SkipCount
            // 20 and MaxResultCount 10, the list holds items 21–30 while count is the full total.
            long count = query.Count();
            var list = query.PageBy(pagedAndSortedResultRequestDto).ToList();

            var dtolist = ObjectMapper.Map<List<Characters>, List<CharactersPageResponseDto>>(list);

            return new PagedResultDto<CharactersPageResponseDto>(count, dtolist);
        }
    }
}
