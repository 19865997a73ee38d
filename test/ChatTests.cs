/*
 * Checks the chat service's text, audio and speech paths. Replies come from the stubbed QWen
 * model, which answers with the "role: content" lines of the messages it was given, so assertions
 * look for the prompt and the user's words. Speech goes through BaiduSpeechStandIn, started in the
 * constructor; later Start calls return at once. Spoken audio is a text's UTF-8 bytes, so audio
 * results can be decoded and compared as strings.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using BaiduSpeech;
using QuaviNia.XTime.AICharacter.Character;
using QuaviNia.XTime.AICharacter.Chat;
using QuaviNia.XTime.AICharacter.Chat.App.Dtos;
using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Site.Site;
using Xunit;

namespace QuaviNia.XTime.AICharacter.Tests;

public class ChatTests : TestBase
{
    /// <summary>
    /// Holds both a full-width bracket pair and an ASCII one, so the spoken-reply test can show
    /// which kind is dropped.
    /// </summary>
    private const string Prompt = "You are Momo（smiling）(calm)";

    public ChatTests() => BaiduSpeechStandIn.Start();

    private async Task<Guid> CreateSettingIdAsync() => (await CreateSettingAsync((await CreateSystemCharacterAsync("Momo")).Id, Prompt)).Id;

    private async Task<CharacterSettings> GetSettingAsync(Guid id) =>
        await Get<ICharacterSettingsRepository>().FirstOrDefaultAsync(x => x.Id == id);

    [Fact]
    public async Task Character_answers_a_text_message()
    {
        var reply = await Get<IChatAppService>().CreateAsync(new CreateChatDto { CharacterSettingId = await CreateSettingIdAsync(), Message = "Hello" });

        Assert.Contains(Prompt, reply);
        // The user's message is the last line, so the reply ends with it.
        Assert.EndsWith("user: Hello", reply);
    }

    [Fact]
    public async Task Spoken_reply_drops_full_width_brackets_in_both_overloads()
    {
        var settingId = await CreateSettingIdAsync();
        var chat = Get<IChatAppService>();

        var audio = await chat.CreateAudioAsync(new CreateChatDto { CharacterSettingId = settingId, Message = "Hi（wave）(smile)" });
        var spoken = Encoding.UTF8.GetString(audio);
        // Trace: "You are Momo（smiling）(calm)" loses only the full-width part, giving "You are
        // Momo(calm)"; the user message "Hi（wave）(smile)" likewise becomes "Hi(smile)".
        Assert.Contains("You are Momo(calm)", spoken);
        Assert.EndsWith("user: Hi(smile)", spoken);

        var second = await chat.CreateAudioAsync(new CreateAudioChatDto { CharacterSettingId = settingId, Message = "Bye" });
        Assert.EndsWith("user: Bye", Encoding.UTF8.GetString(second));
    }

    [Fact]
    public async Task Speech_round_trips_and_a_voice_message_reaches_the_model()
    {
        var chat = Get<IChatAppService>();
        var audio = await chat.CreateThirtyConfigTextToAudio(new CreateThirtyConfigTextToAudioRequestDto
        {
            ThirdPartyAppConfigCode = "baidu-ai", APIKey = "key", SecretKey = "secret", ThirdPartyTimbresCode = "4", SpeedOfSpeech = 5, Volume = 5, Text = "你好 & hi"
        });
        var text = await chat.CreateThirtyConfigAudioToText(new CreateThirtyConfigAudioToTextRequestDto
        {
            ThirdPartyAppConfigCode = "Baidu-AI", APIKey = "key", SecretKey = "secret", Audio = audio
        });
        Assert.Equal("你好 & hi", text);

        var setting = await GetSettingAsync(await CreateSettingIdAsync());
        var reply = await chat.CreateThirtyConfigChat(setting, Encoding.UTF8.GetBytes("spoken words"));
        Assert.EndsWith("user: spoken words", reply);
    }

    [Fact]
    public async Task Missing_setting_throws_for_text_but_gives_null_audio()
    {
        var chat = Get<IChatAppService>();
        var settingId = await CreateSettingIdAsync();
        SignIn(UserB);

        // After switching to UserB the setting is out of reach. Text chat throws, while both audio
        // overloads return null.
        await Assert.ThrowsAsync<DataNotExistsErrorException>(() => chat.CreateAsync(new CreateChatDto { CharacterSettingId = settingId }));
        Assert.Null(await chat.CreateAudioAsync(new CreateChatDto { CharacterSettingId = settingId, Message = "Hi" }));
        Assert.Null(await chat.CreateAudioAsync(new CreateAudioChatDto { CharacterSettingId = settingId, Message = "Hi" }));
    }

    [Fact]
    public async Task Channel_without_chat_entry_or_with_unknown_provider_gives_null()
    {
        var setting = await GetSettingAsync(await CreateSettingIdAsync());
        var other = await Get<IThirdPartyAppConfigsRepository>().InsertAsync(new ThirdPartyAppConfigs(Guid.NewGuid()) { Code = "other" });
        var unknownProvider = await Get<IChannelsRepository>().InsertAsync(new Channels(Guid.NewGuid())
        {
            ConfigSerialize = "{\"ThirdPartyApp\":[{\"Key\":\"CHAT\",\"Value\":{\"other\":\"" + other.Id + "\"}}]}"
        });
        var noChat = await Get<IChannelsRepository>().InsertAsync(new Channels(Guid.NewGuid())
        {
            ConfigSerialize = "{\"ThirdPartyApp\":[{\"Key\":\"speech\",\"Value\":{\"other\":\"" + other.Id + "\"}}]}"
        });
        var chat = Get<IChatAppService>();

        // ChannelId is changed only on the loaded object, not saved, and the object is passed
        // straight to CreateThirtyConfigChat.
        setting.ChannelId = unknownProvider.Id;
        // This channel's entry is keyed "CHAT" and names the "other" config; the chat call returns
        // null.
        Assert.Null(await chat.CreateThirtyConfigChat(setting, "Hi"));
        setting.ChannelId = noChat.Id;
        // This channel has only a "speech" entry, so there is no chat entry to use, giving null.
        Assert.Null(await chat.CreateThirtyConfigChat(setting, "Hi"));
        // Text-to-audio with the code "ali-bailian" also returns null.
        Assert.Null(await chat.CreateThirtyConfigTextToAudio(new CreateThirtyConfigTextToAudioRequestDto { ThirdPartyAppConfigCode = "ali-bailian", Text = "Hi" }));
    }

    [Fact]
    public async Task Voice_message_without_a_speech_config_reaches_the_model_as_empty()
    {
        var setting = await GetSettingAsync(await CreateSettingIdAsync());
        // A random TimbreId leaves no speech config to find, so the voice bytes reach the model as
        // an empty message, and the reply ends "user: ".
        setting.TimbreId = Guid.NewGuid();

        var reply = await Get<IChatAppService>().CreateThirtyConfigChat(setting, Encoding.UTF8.GetBytes("lost"));

        Assert.EndsWith("user: ", reply);
    }
}
