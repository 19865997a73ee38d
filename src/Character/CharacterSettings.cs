/*
 * A stored per-user setting. ChannelId is copied from the character at creation, and the manager's
 * update changes neither ChannelId, CharacterId nor UserId.
 */
using System;
using QuaviNia.XTime.Enum;
using Volo.Abp.Domain.Entities;

namespace QuaviNia.XTime.AICharacter.Character;

/// <summary>
/// 用户的角色设置：角色、音色、语速、音调、音量与提示词
/// </summary>
public class CharacterSettings(Guid id) : Entity<Guid>(id)
{
    public Guid ChannelId { get; set; }
    public Guid CharacterId { get; set; }
    public Guid TimbreId { get; set; }
    public int SpeedOfSpeech { get; set; }
    public int Tone { get; set; }
    public int Volume { get; set; }
    public Guid UserId { get; set; }
    public string UserNickName { get; set; }
    public string SystemNickName { get; set; }
    public string UserPrompt { get; set; }
    public string SystemPromt { get; set; }
    public Status Status { get; set; }
    /// <summary>
    /// No settings DTO carries Sort; only the manager's parameters set it.
    /// </summary>
    public int Sort { get; set; }
}
