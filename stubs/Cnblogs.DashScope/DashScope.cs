// Stand-in for the Cnblogs.DashScope SDK (not served here), with no network: the QWen model's one
// reply is built from the system and user messages it is given, one "role: content" line each.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cnblogs.DashScope.Core;

namespace Cnblogs.DashScope.Core
{
    public class DashScopeClient(string apiKey)
    {
        public string ApiKey { get; } = apiKey;
    }

    public record TextChatMessage(string Role, string Content);

    public record TextGenerationChoice(TextChatMessage Message);

    public record TextGenerationOutput(List<TextGenerationChoice> Choices);

    public record TextGenerationResponse(TextGenerationOutput Output);
}

namespace Cnblogs.DashScope.Sdk.QWen
{
    public enum QWenLlm
    {
        QWenV2Turbo
    }

    public static class QWenTextGenerationApi
    {
        public static Task<TextGenerationResponse> GetQWenCompletionAsync(this DashScopeClient client, QWenLlm model,
            IEnumerable<TextChatMessage> messages)
        {
            var reply = string.Join("\n", messages.Select(m => $"{m.Role}: {m.Content}"));
            var choice = new TextGenerationChoice(new TextChatMessage("assistant", reply));
            return Task.FromResult(new TextGenerationResponse(new TextGenerationOutput(new List<TextGenerationChoice> { choice })));
        }
    }
}
