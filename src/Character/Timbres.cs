/*
 * A stored timbre. SiteId is copied from its third-party config at creation, while ChannelId comes
 * from the caller.
 */
using System;
using QuaviNia.XTime.Enums;
using Volo.Abp.Domain.Entities;

namespace QuaviNia.XTime.AICharacter.Character;

/// <summary>
/// 音色：第三方应用配置中的一个发音人
/// </summary>
public class Timbres(Guid id) : Entity<Guid>(id)
{
    public Guid SiteId { get; set; }
    public Guid ChannelId { get; set; }
    public Guid ThirdPartyAppConfigId { get; set; }
    /// <summary>
    /// This field has the same name as the ThirdPartyTimbresCode in the text-to-audio request DTO.
    /// </summary>
    public string ThirdPartyTimbresCode { get; set; }
    public string Title { get; set; }
    public string Synopsis { get; set; }
    public string Demo { get; set; }
    public EnableDisable Status { get; set; }
    public bool IsDefault { get; set; }
    public int Sort { get; set; }
}
