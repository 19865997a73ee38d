/*
 * Answers a user's message through a character's configured chat channel, and can also speak the
 * answer aloud. CreateAsync and the two CreateAudioAsync overloads each load a character setting
 * owned by the caller, then pass it to CreateThirtyConfigChat. CreateThirtyConfigChat follows the
 * channel's "chat" entry to a third-party app config and, for the "ali-bailian" code, calls a
 * DashScope QWen model. The audio paths also follow the setting's TimbreId to a timbre and then to
 * that timbre's speech app config, strip full-width bracketed text from the reply, and send the
 * rest to CreateThirtyConfigTextToAudio. The byte[] overload of CreateThirtyConfigChat first
 * transcribes audio through CreateThirtyConfigAudioToText, using the same speech app config as the
 * audio paths (the setting's timbre, then that timbre's app config), and then makes the chat call
 * with the channel's chat app config.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Baidu.Aip.Speech;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Guids;
using QuaviNia.XTime.AICharacter.Chat;
using QuaviNia.XTime.AICharacter.Chat.App.Dtos;
using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Site.Site;

namespace QuaviNia.XTime.AICharacter.Character
{
    /// <summary>
    /// Every public method starts from a CharacterSettings row. A failed lookup or an unhandled
    /// provider code ends in a null result rather than an exception. The one exception is a missing
    /// setting in CreateAsync, which throws.
    /// </summary>
    public class ChatAppService : AICharacterAppService, IChatAppService
    {
        /// <summary>
        /// Settings, timbres and speech app configs are read straight from repositories, but chat
        /// app configs come through the admin app service inside CreateThirtyConfigChat.
        /// </summary>
        private readonly ICharacterSettingsRepository _characterSettingsRepository;
        private readonly ITimbresRepository _timbresRepository;
        private readonly IThirdPartyAppConfigsRepository _thirdPartyAppConfigsRepository;
        private readonly IChannelsAppService _channelsAppService;
        private readonly IThirdPartyAppConfigsAdminAppService _thirdPartyAppConfigsAdminAppService;
        private readonly ILogger<ChatAppService> _logger;
        public ChatAppService(ICharacterSettingsRepository characterSettingsRepository,
            ITimbresRepository timbresRepository,
            IThirdPartyAppConfigsRepository thirdPartyAppConfigsRepository,
            IChannelsAppService channelsAppService,
            IThirdPartyAppConfigsAdminAppService thirdPartyAppConfigsAdminAppService,
            ILogger<ChatAppService> logger)
        {
            _characterSettingsRepository = characterSettingsRepository;
            _timbresRepository = timbresRepository;
            _thirdPartyAppConfigsRepository = thirdPartyAppConfigsRepository;
            _channelsAppService = channelsAppService;
            _thirdPartyAppConfigsAdminAppService = thirdPartyAppConfigsAdminAppService;
            _logger = logger;
        }
        /// <summary>
        /// The setting is matched on its id and the current user's id together, so a setting owned
        /// by another user is handled the same as a missing one.
        /// </summary>
        public async Task<string> CreateAsync(CreateChatDto input)
        {
            var characterSetting =await _characterSettingsRepository.FirstOrDefaultAsync(x => x.Id == input.CharacterSettingId && x.UserId ==CurrentUser.Id).ConfigureAwait(false);
            if (characterSetting == null)
            {
                // A missing setting throws here, while a failed chat call below still reaches the
                // caller as a null string.
                throw new DataNotExistsErrorException(nameof(characterSetting));
            }
            return await CreateThirtyConfigChat(characterSetting, input.Message).ConfigureAwait(false);
        }

        /// <summary>
        /// Text in, audio out. Three lookups must all succeed before the model is asked anything:
        /// the caller's setting, its timbre, and the timbre's speech app config. A misconfigured
        /// voice therefore never triggers a chat request.
        /// </summary>
        public async Task<byte[]> CreateAudioAsync(CreateChatDto input)
        {
            var characterSetting = await _characterSettingsRepository.FirstOrDefaultAsync(x => x.Id == input.CharacterSettingId && x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (characterSetting == null)
            {
                return null;
            }
            var timbre = await _timbresRepository.FirstOrDefaultAsync(x=>x.Id==characterSetting.TimbreId).ConfigureAwait(false);
            if (timbre == null)
            {
                return null;
            }
            var thirdPartyAppConfig = await _thirdPartyAppConfigsRepository.FirstOrDefaultAsync(x=>x.Id==timbre.ThirdPartyAppConfigId).ConfigureAwait(false);
            if (thirdPartyAppConfig == null)
            {
                return null;
            }

            // The reply is null when the channel or provider is not set up. Both null and empty
            // replies end the request with null audio.
            var message = await CreateThirtyConfigChat(characterSetting, input.Message).ConfigureAwait(false);
            if (string.IsNullOrEmpty(message))
            {
                return null;
            }

            _logger.LogInformation("before:"+message);
            // The non-greedy pattern removes every full-width bracket pair with its contents, so
            // "你好（笑）呀" becomes "你好呀". Half-width parentheses are left in the text. The before and
            // after log lines show exactly what was removed.
            message = System.Text.RegularExpressions.Regex.Replace(message, @"\（.*?\）", string.Empty);
            _logger.LogInformation("after:" + message);

            // Speed and volume come from the character setting and the voice code from the timbre.
            // Credentials and provider code come from the timbre's app config, not from the chat
            // channel's config.
            return await CreateThirtyConfigTextToAudio(new CreateThirtyConfigTextToAudioRequestDto()
            {
                APIKey = thirdPartyAppConfig.APIKey,
                SecretKey = thirdPartyAppConfig.SecretKey,
                SpeedOfSpeech = characterSetting.SpeedOfSpeech,
                Volume = characterSetting.Volume,
                Text = message,
                ThirdPartyAppConfigCode = thirdPartyAppConfig.Code,
                ThirdPartyTimbresCode = timbre.ThirdPartyTimbresCode
            }).ConfigureAwait(false);
        }
        /// <summary>
        /// Same steps as the CreateChatDto overload; input.Message is still passed as text to the
        /// string overload of CreateThirtyConfigChat.
        /// </summary>
        public async Task<byte[]> CreateAudioAsync(CreateAudioChatDto input)
        {
            var characterSetting = await _characterSettingsRepository.FirstOrDefaultAsync(x => x.Id == input.CharacterSettingId && x.UserId == CurrentUser.Id).ConfigureAwait(false);
            if (characterSetting == null)
            {
                return null;
            }
            var timbre = await _timbresRepository.FirstOrDefaultAsync(x => x.Id == characterSetting.TimbreId).ConfigureAwait(false);
            if (timbre == null)
            {
                return null;
            }
            var thirdPartyAppConfig = await _thirdPartyAppConfigsRepository.FirstOrDefaultAsync(x => x.Id == timbre.ThirdPartyAppConfigId).ConfigureAwait(false);
            if (thirdPartyAppConfig == null)
            {
                return null;
            }

            var message = await CreateThirtyConfigChat(characterSetting, input.Message).ConfigureAwait(false);
            if (string.IsNullOrEmpty(message))
            {
                return null;
            }

            _logger.LogInformation("before:" + message);
            message = System.Text.RegularExpressions.Regex.Replace(message, @"\（.*?\）", string.Empty);
            _logger.LogInformation("after:" + message);
            return await CreateThirtyConfigTextToAudio(new CreateThirtyConfigTextToAudioRequestDto()
            {
                APIKey = thirdPartyAppConfig.APIKey,
                SecretKey = thirdPartyAppConfig.SecretKey,
                SpeedOfSpeech = characterSetting.SpeedOfSpeech,
                Volume = characterSetting.Volume,
                Text = message,
                ThirdPartyAppConfigCode = thirdPartyAppConfig.Code,
                ThirdPartyTimbresCode = timbre.ThirdPartyTimbresCode
            }).ConfigureAwait(false);
        }
        /// <summary>
        /// Finds which model to call by walking from the channel to its ThirdPartyApp entries, then
        /// to the first entry keyed "chat", then to that entry's first value. That value must parse
        /// as a Guid naming a third-party app config, and any missing link returns null.
        /// </summary>
        public async Task<string> CreateThirtyConfigChat(CharacterSettings characterSetting, string text)
        {
            var channel = await _channelsAppService.GetAsync(characterSetting.ChannelId).ConfigureAwait(false);
            if (channel == null || channel.Config == null || channel.Config.ThirdPartyApp == null || !channel.Config.ThirdPartyApp.Any())
            {
                return null;
            }
            // The key is lowercased before comparing, so "Chat" or "CHAT" also match; only the
            // first matching entry is used.
            var thirdPartyAppChannelConfig = channel.Config.ThirdPartyApp.FirstOrDefault(x => x.Key.ToLower() == "chat");
            if (thirdPartyAppChannelConfig == null || thirdPartyAppChannelConfig.Value == null || !thirdPartyAppChannelConfig.Value.Any())
            {
                return null;
            }
            // Only the first item of the chat entry's collection is read; any further items have
            // no effect.
            var appConfig = thirdPartyAppChannelConfig.Value.FirstOrDefault();
            if (appConfig.Value == null)
            {
                return null;
            }
            // A value that is not a Guid leaves thirdPartyConfigId at Guid.Empty, so the check
            // below returns null for it.
            Guid thirdPartyConfigId = Guid.Empty;
            if (Guid.TryParse(appConfig.Value.ToString(), out Guid parseThirdPartyConfigId))
            {
                thirdPartyConfigId = parseThirdPartyConfigId;
            }
            if (thirdPartyConfigId == Guid.Empty)
            {
                return null;
            }
            var thirdPartyApp= await _thirdPartyAppConfigsAdminAppService.SelectAsync(thirdPartyConfigId).ConfigureAwait(false);
            if (thirdPartyApp == null)
            {
                return null;
            }
            // The provider is picked by the app config's Code, lowercased. Only "ali-bailian" is
            // handled here; any other code falls through to the final null.
            switch (thirdPartyApp.Code.ToLower())
            {
                case "ali-bailian":
                    {
                        var client = new Cnblogs.DashScope.Core.DashScopeClient(thirdPartyApp.APIKey);
                        // The system message puts the server's local time, to the minute and
                        // written with Chinese date units, in front of the character's prompt. A
                        // null user text is sent as an empty string.
                        var messages = new List<Cnblogs.DashScope.Core.TextChatMessage>
                        {
                            new Cnblogs.DashScope.Core.TextChatMessage("system", $"现在是{DateTime.Now.ToString("yyyy年MM月dd日HH时mm分")} "+characterSetting.SystemPromt),
                            new Cnblogs.DashScope.Core.TextChatMessage("user",  text??string.Empty)
                        };
                        // The model is fixed to QWenV2Turbo whatever the app config holds; only
                        // the API key comes from the config.
                        var response = await Cnblogs.DashScope.Sdk.QWen.QWenTextGenerationApi.GetQWenCompletionAsync(
                            client,
                            Cnblogs.DashScope.Sdk.QWen.QWenLlm.QWenV2Turbo,
                            messages: messages
                        ).ConfigureAwait(false);
                        if (response == null || response.Output == null || response.Output.Choices == null || !response.Output.Choices.Any())
                        {
                            return null;
                        }
                        // All returned choices are joined in order with no separator; with a
                        // single choice this is just that choice's content.
                        string message= string.Empty;
                        foreach (var item in  response.Output.Choices)
                        {
                            message += item.Message.Content;
                        }
                        return message;
                    }
            }
            return null;
        }
        /// <summary>
        /// Finds the chat app config exactly as the string overload does and uses it for the chat
        /// call. Speech recognition uses the speech app config of the audio paths instead: the
        /// setting's timbre, then that timbre's app config.
        /// </summary>
        public async Task<string> CreateThirtyConfigChat(CharacterSettings characterSetting, byte[]  audio)
        {
            var channel = await _channelsAppService.GetAsync(characterSetting.ChannelId).ConfigureAwait(false);
            if (channel == null || channel.Config == null || channel.Config.ThirdPartyApp == null || !channel.Config.ThirdPartyApp.Any())
            {
                return null;
            }
            var thirdPartyAppChannelConfig = channel.Config.ThirdPartyApp.FirstOrDefault(x => x.Key.ToLower() == "chat");
            if (thirdPartyAppChannelConfig == null || thirdPartyAppChannelConfig.Value == null || !thirdPartyAppChannelConfig.Value.Any())
            {
                return null;
            }
            var appConfig = thirdPartyAppChannelConfig.Value.FirstOrDefault();
            if (appConfig.Value == null)
            {
                return null;
            }
            Guid thirdPartyConfigId = Guid.Empty;
            if (Guid.TryParse(appConfig.Value.ToString(), out Guid parseThirdPartyConfigId))
            {
                thirdPartyConfigId = parseThirdPartyConfigId;
            }
            if (thirdPartyConfigId == Guid.Empty)
            {
                return null;
            }
            var thirdPartyApp = await _thirdPartyAppConfigsAdminAppService.SelectAsync(thirdPartyConfigId).ConfigureAwait(false);
            if (thirdPartyApp == null)
            {
                return null;
            }
            // A null transcript, from a missing timbre or speech app config, an unhandled code, a
            // recognition error or an empty result, is still passed on and becomes an empty user
            // message below.
            var timbre = await _timbresRepository.FirstOrDefaultAsync(x => x.Id == characterSetting.TimbreId).ConfigureAwait(false);
            var speechAppConfig = timbre == null ? null : await _thirdPartyAppConfigsRepository.FirstOrDefaultAsync(x => x.Id == timbre.ThirdPartyAppConfigId).ConfigureAwait(false);
            var text = speechAppConfig == null ? null : await CreateThirtyConfigAudioToText(new CreateThirtyConfigAudioToTextRequestDto()
            {
                APIKey = speechAppConfig.APIKey,
                APPId = speechAppConfig.AppID,
                Audio = audio,
                SecretKey = speechAppConfig.SecretKey,
                ThirdPartyAppConfigCode = speechAppConfig.Code
            }).ConfigureAwait(false);
            switch (thirdPartyApp.Code.ToLower())
            {
                case "ali-bailian":
                    {
                        var client = new Cnblogs.DashScope.Core.DashScopeClient(thirdPartyApp.APIKey);
                        var messages = new List<Cnblogs.DashScope.Core.TextChatMessage>
                        {
                            new Cnblogs.DashScope.Core.TextChatMessage("system", $"现在是{DateTime.Now.ToString("yyyy年MM月dd日HH时mm分")} "+characterSetting.SystemPromt),
                            new Cnblogs.DashScope.Core.TextChatMessage("user",  text??string.Empty)
                        };
                        var response = await Cnblogs.DashScope.Sdk.QWen.QWenTextGenerationApi.GetQWenCompletionAsync(
                            client,
                            Cnblogs.DashScope.Sdk.QWen.QWenLlm.QWenV2Turbo,
                            messages: messages
                        ).ConfigureAwait(false);
                        if (response == null || response.Output == null || response.Output.Choices == null || !response.Output.Choices.Any())
                        {
                            return null;
                        }
                        string message = string.Empty;
                        foreach (var item in response.Output.Choices)
                        {
                            message += item.Message.Content;
                        }
                        return message;
                    }
            }
            return null;
        }
        /// <summary>
        /// Returns audio bytes only for the "baidu-ai" code when the SDK reports error code 0;
        /// every other case yields null. Synthesis is a blocking call, so the returned task has
        /// already completed by the time the method returns.
        /// </summary>
        public async Task<byte[]> CreateThirtyConfigTextToAudio(CreateThirtyConfigTextToAudioRequestDto input)
        {
            switch (input.ThirdPartyAppConfigCode.ToLower())
            {
                case "baidu-ai":
                    {
                        Baidu.Aip.Speech.Tts client = new Baidu.Aip.Speech.Tts(input.APIKey, input.SecretKey);
                        client.Timeout = 60000;  // 修改超时时间
                        // spd and vol are passed straight from the character setting without being
                        // checked, and per carries the timbre's provider voice code unchanged.
                        var option = new Dictionary<string, object>()
                        {
                            {"spd",input.SpeedOfSpeech }, //语速，取值0-15，默认为5中语速
                            {"vol",input.Volume }, //音量取值0-15，默认为5中音量
                            {"per",input.ThirdPartyTimbresCode },
                        };
                        var result = client.Synthesis(input.Text, option);
                        if (result.ErrorCode == 0)
                        {
                            // A copy of each successful result is also written to the system temp
                            // folder, named from the current time down to the second plus a new
                            // Guid, so results finished in the same second each get their own file.
                            System.IO.File.WriteAllBytes(Path.Combine(Path.GetTempPath(), DateTime.Now.ToString("yyyyMMddHHmmss")+"-"+Guid.NewGuid().ToString("N")+".mp3"), result.Data);
                            return result.Data;
                        }
                        return null;
                    }
            }
                    return null;
        }
        /// <summary>
        /// Transcribes audio only for the "baidu-ai" code. Recognition always declares the bytes as
        /// "amr" at a 16000 sample rate and sends dev_pid 1537 in the options.
        /// </summary>
        public async Task<string> CreateThirtyConfigAudioToText(CreateThirtyConfigAudioToTextRequestDto input)
        {
            switch (input.ThirdPartyAppConfigCode.ToLower())
            {
                case "baidu-ai":
                    {
                        var client = new Asr(input.APIKey, input.APIKey, input.SecretKey);
                        client.Timeout = 60000;
                        var option = new Dictionary<string, object>
                        {
                            {"dev_pid", 1537}
                        };
                        // This assignment replaces the 60000 set above, so Recognize runs with a
                        // timeout of 120000.
                        client.Timeout = 120000;
                        // sdk支持格式：pcm,wav,amr
                        // 采样率支持 16000、8000
                        JObject jObject = client.Recognize(input.Audio, "amr", 16000, option);
                        // Missing fields in the SDK reply are filled with defaults, so an absent
                        // err_no reads as 0 and the request counts as successful.
                        JObject result = new JObject
                        {
                            ["err_no"] = jObject["err_no"] ?? 0,

                            ["err_msg"] = jObject["err_msg"] ?? "success.",

                            ["corpus_no"] = jObject["corpus_no"] ?? "",

                            ["sn"] = jObject["sn"] ?? "",

                            ["result"] = jObject["result"] ?? new JArray()   // 数组一定要有

                        };

                        // Any nonzero err_no skips text extraction and returns null.
                        var code = result["err_no"]?.Value<int>() ?? 0;

                        if (code == 0)
                        {

                            // The text is read from the raw reply, not the filled-in copy. The
                            // first element of its result array is returned, or null when the
                            // array is absent or empty.
                            var text = jObject["result"]?.FirstOrDefault();


                            return text?.ToString();
                        }
                        return null;
                    }
            }
            return null;
        }

    }
}
