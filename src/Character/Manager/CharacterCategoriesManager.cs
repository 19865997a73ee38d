/*
 * Builds unsaved character-category rows, one per category id, each with a freshly generated id;
 * nothing is written to a repository here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;

namespace QuaviNia.XTime.AICharacter.Character.Manager;

public class CharacterCategoriesManager(IGuidGenerator guidGenerator) : ITransientDependency
{
    /// <summary>
    /// 为角色的每个分类创建一条关联
    /// </summary>
    public Task<List<CharacterCategories>> CreateAsync(Guid characterId, IEnumerable<Guid> categoryIds)
    {
        // Duplicate ids give duplicate rows and an empty sequence gives an empty list.
        return Task.FromResult(categoryIds
            .Select(categoryId => new CharacterCategories(guidGenerator.Create()) { CharacterId = characterId, CategoryId = categoryId })
            .ToList());
    }
}
