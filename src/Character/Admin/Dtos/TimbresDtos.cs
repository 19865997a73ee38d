/*
 * Admin-side timbre contracts form a chain. The update input is extended by create (adds
 * ChannelId), then by the read model (adds Id and SiteId), and then by the create response. The
 * page rows nest a short summary of the linked third-party config.
 */
using System;
using QuaviNia.XTime.Dtos;
using QuaviNia.XTime.Enums;

namespace QuaviNia.XTime.AICharacter.Character.Admin.Dtos;

public class TimbresUpdateDto
{
    public Guid ThirdPartyAppConfigId { get; set; }
    public string ThirdPartyTimbresCode { get; set; }
    public string Title { get; set; }
    public string Synopsis { get; set; }
    public string Demo { get; set; }
    public EnableDisable Status { get; set; }
    public bool IsDefault { get; set; }
    public int Sort { get; set; }
}

public class TimbresCreateDto : TimbresUpdateDto
{
    public Guid ChannelId { get; set; }
}

/// <summary>
/// Id and SiteId are only on the read side; TimbresManager takes SiteId from the third-party config
/// rather than from input.
/// </summary>
public class TimbresDto : TimbresCreateDto
{
    public Guid Id { get; set; }
    public Guid SiteId { get; set; }
}

/// <summary>
/// The admin UpdateAsync also returns this type.
/// </summary>
public class TimbresCreateResponseDto : TimbresDto;

public class TimbresPageRequestDto : PageRequestDto
{
    public Guid ChannelId { get; set; }
    public bool? IsDefault { get; set; }
    public EnableDisable? Status { get; set; }
    public Guid? ThirdPartyAppConfigId { get; set; }
}

public class TimbresPageResponseDto
{
    public Guid Id { get; set; }
    public string Title { get; set; }
    public string Demo { get; set; }
    public string ThirdPartyTimbresCode { get; set; }
    public EnableDisable Status { get; set; }
    public bool IsDefault { get; set; }
    public int Sort { get; set; }
    public TimbresPageResponseThirdPartyAppConfig ThirdPartyAppConfig { get; set; }
}

/// <summary>
/// Only the config's id and title reach the page rows; no keys are included.
/// </summary>
public class TimbresPageResponseThirdPartyAppConfig
{
    public Guid Id { get; set; }
    public string Title { get; set; }
}
