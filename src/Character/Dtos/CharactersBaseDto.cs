/*
 * Shared character read fields. ModelName and Type are returned on both sides, although the
 * user-side inputs cannot set ModelName or Type.
 */
using System;
using QuaviNia.XTime.AICharacter.Enum.Characters;
using QuaviNia.XTime.Enums;

namespace QuaviNia.XTime.AICharacter.Character.Dtos;

/// <summary>
/// 角色信息（管理端与用户端的角色返回值共用）
/// </summary>
public abstract class CharactersBaseDto
{
    public Guid Id { get; set; }
    public Guid ChannelId { get; set; }
    public string Title { get; set; }
    public string Thumb { get; set; }
    public string Synopsis { get; set; }
    public string ModelName { get; set; }
    public CharacterType Type { get; set; }
    public EnableDisable Status { get; set; }
    public int Sort { get; set; }
    public Guid? CreatorId { get; set; }
    public CharactersConfigDto Config { get; set; }
}
