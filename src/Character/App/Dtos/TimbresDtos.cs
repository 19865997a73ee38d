/*
 * User-side timbre listing. The request filters only by channel, and each row leaves out the
 * third-party config id and the site.
 */
using System;
using QuaviNia.XTime.Dtos;
using QuaviNia.XTime.Enums;

namespace QuaviNia.XTime.AICharacter.Character.App.Dtos;

public class TimbresPageRequestDto : PageRequestDto
{
    public Guid ChannelId { get; set; }
}

public class TimbresPageResponseDto
{
    public Guid Id { get; set; }
    public string Title { get; set; }
    public string Synopsis { get; set; }
    public string Demo { get; set; }
    public string ThirdPartyTimbresCode { get; set; }
    public EnableDisable Status { get; set; }
    public bool IsDefault { get; set; }
    public int Sort { get; set; }
}
