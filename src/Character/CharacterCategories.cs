/*
 * A join row linking one character to one category; each link has its own generated id.
 */
using System;
using Volo.Abp.Domain.Entities;

namespace QuaviNia.XTime.AICharacter.Character;

/// <summary>
/// 角色与分类的关联
/// </summary>
public class CharacterCategories(Guid id) : Entity<Guid>(id)
{
    public Guid CharacterId { get; set; }
    public Guid CategoryId { get; set; }
}
