/*
 * Chat requests: a user message sent against a saved character setting, plus raw inputs for
 * third-party text-to-audio and audio-to-text calls. Those raw inputs carry the provider code and
 * keys directly rather than a config id.
 */
using System;

namespace QuaviNia.XTime.AICharacter.Chat.App.Dtos;

public class CreateChatDto
{
    public Guid CharacterSettingId { get; set; }
    public string Message { get; set; }
}

/// <summary>
/// 语音回复请求；Message 仍为文字
/// </summary>
public class CreateAudioChatDto : CreateChatDto;

public class CreateThirtyConfigTextToAudioRequestDto
{
    public string ThirdPartyAppConfigCode { get; set; }
    public string APIKey { get; set; }
    public string SecretKey { get; set; }
    public string ThirdPartyTimbresCode { get; set; }
    public int SpeedOfSpeech { get; set; }
    public int Volume { get; set; }
    public string Text { get; set; }
}

public class CreateThirtyConfigAudioToTextRequestDto
{
    public string ThirdPartyAppConfigCode { get; set; }
    public string APPId { get; set; }
    public string APIKey { get; set; }
    public string SecretKey { get; set; }
    /// <summary>
    /// Raw audio bytes; no format is fixed here.
    /// </summary>
    public byte[] Audio { get; set; }
}
