/*
 * Chat entry points. CreateAudioAsync is overloaded, so the example host must name it with its
 * parameter types, for example CreateAudioAsync(CreateAudioChatDto). The two
 * CreateThirtyConfigChat methods differ only by taking text or audio.
 */
using System.Threading.Tasks;
using QuaviNia.XTime.AICharacter.Character;
using QuaviNia.XTime.AICharacter.Chat.App.Dtos;

namespace QuaviNia.XTime.AICharacter.Chat;

public interface IChatAppService
{
    Task<string> CreateAsync(CreateChatDto input);
    Task<byte[]> CreateAudioAsync(CreateChatDto input);
    Task<byte[]> CreateAudioAsync(CreateAudioChatDto input);
    Task<string> CreateThirtyConfigChat(CharacterSettings characterSetting, string text);
    Task<string> CreateThirtyConfigChat(CharacterSettings characterSetting, byte[] audio);
    Task<byte[]> CreateThirtyConfigTextToAudio(CreateThirtyConfigTextToAudioRequestDto input);
    Task<string> CreateThirtyConfigAudioToText(CreateThirtyConfigAudioToTextRequestDto input);
}
