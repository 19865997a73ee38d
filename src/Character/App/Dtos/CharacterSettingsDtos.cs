/*
 * User-side character-setting contracts. The create and update inputs share one abstract base.
 * Create adds the character, update adds Status. Read models add fields that are derived on the
 * server.
 */
using System;
using QuaviNia.XTime.AICharacter.Enum.Characters;
using QuaviNia.XTime.Dtos;
using QuaviNia.XTime.Enum;

namespace QuaviNia.XTime.AICharacter.Character.App.Dtos;

/// <summary>
/// ChannelId and UserId appear in no input: the manager copies ChannelId from the character and
/// takes UserId as a separate argument.
/// </summary>
public class CharacterSettingsCreateResponseDto
{
    public Guid Id { get; set; }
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
}

public class CharacterSettingsUpdateResponseDto : CharacterSettingsCreateResponseDto;

public class CharacterSettingsDto : CharacterSettingsCreateResponseDto
{
    /// <summary>
    /// This is the full user-side character, including its category ids.
    /// </summary>
    public CharactersDto Character { get; set; }
}

/// <summary>
/// 创建与修改共有的设置项
/// </summary>
public abstract class CharacterSettingsInputDto
{
    public Guid TimbreId { get; set; }
    public int SpeedOfSpeech { get; set; }
    public int Tone { get; set; }
    public int Volume { get; set; }
    public string UserNickName { get; set; }
    public string SystemNickName { get; set; }
    public string UserPrompt { get; set; }
    public string SystemPromt { get; set; }
}

/// <summary>
/// CharacterId is fixed at creation: the update input has no field for it, and the manager's update
/// leaves it unchanged.
/// </summary>
public class CharacterSettingsCreateDto : CharacterSettingsInputDto
{
    public Guid CharacterId { get; set; }
}

/// <summary>
/// The create input carries no Status; only this update input does.
/// </summary>
public class CharacterSettingsUpdateDto : CharacterSettingsInputDto
{
    public Status Status { get; set; }
}

public class CharacterSettingsPageRequestDto : PageRequestDto
{
    public Status? Status { get; set; }
    public CharacterType? Type { get; set; }
    public Guid? CategoryId { get; set; }
}

public class CharacterSettingsPageResponseDto
{
    public Guid Id { get; set; }
    public Status Status { get; set; }
    public string SystemNickName { get; set; }
    public string UserNickName { get; set; }
    /// <summary>
    /// A trimmed character summary so that list rows carry no config or owner data.
    /// </summary>
    public CharacterSettingsPageResponseDtoCharacter Character { get; set; }
}

public class CharacterSettingsPageResponseDtoCharacter
{
    public Guid Id { get; set; }
    public string Synopsis { get; set; }
    public string Thumb { get; set; }
    public string Title { get; set; }
}
