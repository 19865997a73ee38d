/*
 * Provides admin create, read, update, delete and paged listing for characters, with each
 * character's categories kept as separate link rows keyed by CharacterId. Reads go straight to the
 * repositories. Create and update build or modify the entity through CharactersManager, and
 * category links through CharacterCategoriesManager. Update replaces the links only when a
 * non-empty category list is supplied. Delete is refused while any character settings row still
 * references the character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.AICharacter.Enum.Characters;
using QuaviNia.XTime.AICharacter.Character.Manager;
using QuaviNia.XTime.AICharacter.Character.Admin.Dtos;
using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Site.Exceptions;

namespace QuaviNia.XTime.AICharacter.Character
{
    public class CharactersAdminAppService : AICharacterAppService, ICharactersAdminAppService
    {
        private readonly ICharactersRepository _charactersRepository;
        private readonly CharactersManager _charactersManager;
        /// <summary>
        /// Holds the character-to-category link rows; SelectAsync, InsertAsync, UpdateAsync and
        /// GetPageAsync all read or write links through it.
        /// </summary>
        private readonly ICharacterCategoriesRepository _characterCategoriesRepository;
        private readonly CharacterCategoriesManager _characterCategoriesManager;
        private readonly ICharacterSettingsRepository _characterSettingsRepository;

        public CharactersAdminAppService(
            ICharactersRepository charactersRepository,
            CharactersManager charactersManager,
            ICharacterCategoriesRepository characterCategoriesRepository,
            CharacterCategoriesManager characterCategoriesManager,
            ICharacterSettingsRepository characterSettingsRepository
        )
        {
            _charactersRepository = charactersRepository;
            _charactersManager = charactersManager;
            _characterCategoriesRepository = characterCategoriesRepository;
            _characterCategoriesManager = characterCategoriesManager;
            _characterSettingsRepository = characterSettingsRepository;
        }
        public async Task<CharactersDto> SelectAsync(Guid id)
        {
            // When the id matches no character, the method throws DataNotExistsErrorException
            // carrying the parameter name "id" and maps nothing.
            var model = await _charactersRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
            if (model == null)
            {
                throw new DataNotExistsErrorException(nameof(id));
            }
            var dto = ObjectMapper.Map<Characters, CharactersDto>(model);
            // 获取角色分类信息
            var categories = (await _characterCategoriesRepository.GetQueryableAsync().ConfigureAwait(false))
                .Where(x => x.CharacterId == id)
                .Select(x => x.CategoryId).ToList();
            // ToList never returns null, so only the Any check matters; with no links,
            // dto.Categories keeps whatever the mapper produced.
            if (categories != null && categories.Any())
            {
                dto.Categories = categories;
            }
            return dto;
        }
        public async Task<CharactersCreateResponseDto> InsertAsync(CharactersCreateDto input)
        {
            // The type is always set to CharacterType.Admin whatever the caller sends, and Config
            // is stored as a JSON string.
            var model = await _charactersManager.CreateAsync(
                input.ChannelId,
                input.Title,
                input.Thumb,
                input.Synopsis,
                input.ModelName,
                CharacterType.Admin,
                input.Status,
                input.Sort,
                JsonHelper.SerializeObject(input.Config)
            ).ConfigureAwait(false);
            // The link rows below use model.Id from the entity returned by the insert.
            model = await _charactersRepository.InsertAsync(model).ConfigureAwait(false);
            
            // 如果提供了分类信息，则创建角色与分类的关联
            if (input.Categories != null && input.Categories.Any())
            {
                var characterCategories = await _characterCategoriesManager
                    .CreateAsync(model.Id, input.Categories).ConfigureAwait(false);
                // The second argument asks the repository to save the new link rows immediately.
                await _characterCategoriesRepository.InsertManyAsync(characterCategories, true).ConfigureAwait(false);
            }
            
            return ObjectMapper.Map<Characters, CharactersCreateResponseDto>(model);
        }
        public async Task<CharactersUpdateResponseDto> UpdateAsync(Guid id, CharactersUpdateDto input)
        {
            var model = await _charactersRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
            if (model == null)
            {
                throw new DataNotExistsErrorException(nameof(id));
            }
            // The existing Type is passed back unchanged, and ChannelId is not passed at all, so
            // neither can be changed through this method.
            model = await _charactersManager.UpdateAsync(
                model,
                input.Title,
                input.Thumb,
                input.Synopsis,
                input.ModelName,
                model.Type,
                input.Status,
                input.Sort,
                JsonHelper.SerializeObject(input.Config)
            ).ConfigureAwait(false);
            
            // 如果提供了分类信息，则更新角色与分类的关联
            if (input.Categories != null && input.Categories.Any())
            {
                // Existing links are deleted before the new set is created, so the result is a
                // full replacement rather than a merge. A null or empty Categories list skips this
                // block, so an update cannot clear every category.
                await _characterCategoriesRepository.DeleteDirectAsync(x => x.CharacterId == model.Id).ConfigureAwait(false);
                var characterCategories = await _characterCategoriesManager
                    .CreateAsync(model.Id, input.Categories).ConfigureAwait(false);
                await _characterCategoriesRepository.InsertManyAsync(characterCategories, true).ConfigureAwait(false);
            }
            
            return ObjectMapper.Map<Characters, CharactersUpdateResponseDto>(model);
        }
        public async Task DeleteAsync(Guid id)
        {
            var model = await _charactersRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
            if (model == null)
            {
                throw new DataNotExistsErrorException(nameof(id));
            }

            // 查找是否有角色设置引用该角色
            var settings = await _characterSettingsRepository.FirstOrDefaultAsync(x => x.CharacterId == model.Id).ConfigureAwait(false);
            if (settings != null)
            {
                // The exception carries the character's Title, and the character row is left in
                // place.
                throw new XTime.AICharacter.Exceptions.CharacterInUseErrorException(model.Title);
            }
            
            await _charactersRepository.DeleteAsync(x => x.Id == model.Id).ConfigureAwait(false);
        }
        
        /// <summary>
        /// 获取角色数据分页
        /// </summary>
        public virtual async Task<PagedResultDto<CharactersPageResponseDto>> GetPageAsync(CharactersPageRequestDto input)
        {
            // Only the page size and skip count are set; no sorting is given, so row order is
            // whatever the query yields.
            var pagedAndSortedResultRequestDto = new PagedAndSortedResultRequestDto()
            {
                MaxResultCount = input.PageSize,
                SkipCount = input.GetSkipCount()
            };
            var queryableCharacters = await _charactersRepository.GetQueryableAsync().ConfigureAwait(false);
            var queryableCharacterCategories = await _characterCategoriesRepository.GetQueryableAsync().ConfigureAwait(false);
            // The channel filter is always applied. Status, Type and Keyword filter only when
            // supplied, and the keyword is trimmed and matched as a substring of Title.
            var queryable = queryableCharacters.Where(character => character.ChannelId == input.ChannelId)
                            .WhereIf(input.Status.HasValue, x => x.Status == input.Status)
                            .WhereIf(input.Type.HasValue, x => x.Type == input.Type)
                            .WhereIf(!string.IsNullOrEmpty(input.Keyword), x => x.Title.Contains(input.Keyword.Trim()));
            // A null or empty Guid CategoryId means no category filter.
            if (input.CategoryId != null && input.CategoryId != Guid.Empty)
            {
                // ToList runs the link query right away and holds the matching character ids in
                // memory. The Contains filter on the next line then keeps only characters in that
                // list.
                var categoryCharacterIds = queryableCharacterCategories.Where(x => x.CategoryId.Equals(input.CategoryId)).Select(x => x.CharacterId).ToList();
                queryable = queryable.Where(x => categoryCharacterIds.Contains(x.Id));
            }
            // The total is counted before paging, so it reflects every match rather than just this
            // page.
            long totalCount = queryable.Count();
            var queryResult = queryable.PageBy(pagedAndSortedResultRequestDto).ToList();
            var mapModels = ObjectMapper.Map<List<Characters>, List<CharactersPageResponseDto>>(queryResult);
            return new PagedResultDto<CharactersPageResponseDto>(totalCount, mapModels);
        }
    }
}
