/*
 * User-side character contracts. Unlike the admin set, the update input has no ModelName or Sort,
 * and the paging request has no Type filter.
 */
using System;
using System.Collections.Generic;
using QuaviNia.XTime.AICharacter.Character.Dtos;
using QuaviNia.XTime.Dtos;
using QuaviNia.XTime.Enums;

namespace QuaviNia.XTime.AICharacter.Character.App.Dtos;

public class CharactersDto : CharactersBaseDto
{
    public List<Guid> Categories { get; set; }
}

public class CharactersCreateResponseDto : CharactersBaseDto;

public class CharactersUpdateResponseDto : CharactersBaseDto;

public class CharactersPageResponseDto : CharactersBaseDto;

public class CharactersUpdateDto
{
    public string Title { get; set; }
    public string Thumb { get; set; }
    public string Synopsis { get; set; }
    public EnableDisable Status { get; set; }
    public CharactersConfigDto Config { get; set; }
    public List<Guid> Categories { get; set; }
}

/// <summary>
/// The channel is given only at creation; the manager's update never changes it.
/// </summary>
public class CharactersCreateDto : CharactersUpdateDto
{
    public Guid ChannelId { get; set; }
}

public class CharactersPageRequestDto : PageRequestDto
{
    public Guid ChannelId { get; set; }
    public EnableDisable? Status { get; set; }
    public Guid? CategoryId { get; set; }
}
