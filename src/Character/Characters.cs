/*
 * A stored character record. Its config is kept as serialized text in one column rather than as
 * separate fields.
 */
using System;
using QuaviNia.XTime.AICharacter.Enum.Characters;
using QuaviNia.XTime.Enums;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;

namespace QuaviNia.XTime.AICharacter.Character;

/// <summary>
/// 角色
/// </summary>
public class Characters(Guid id) : Entity<Guid>(id), IMayHaveCreator
{
    public Guid ChannelId { get; set; }
    public string Title { get; set; }
    public string Thumb { get; set; }
    public string Synopsis { get; set; }
    public string ModelName { get; set; }
    public CharacterType Type { get; set; }
    public EnableDisable Status { get; set; }
    public int Sort { get; set; }
    public string ConfigSerialize { get; set; }
    /// <summary>
    /// CreatorId comes from ABP's IMayHaveCreator and is nullable, so a character may have no
    /// recorded creator.
    /// </summary>
    public Guid? CreatorId { get; set; }
}
