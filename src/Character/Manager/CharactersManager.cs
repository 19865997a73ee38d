/*
 * Builds and edits characters. CreateAsync returns a new, unsaved character with its channel set
 * once. UpdateAsync rewrites every editable field through Set and saves immediately.
 */
using System;
using System.Threading.Tasks;
using QuaviNia.XTime.AICharacter.Enum.Characters;
using QuaviNia.XTime.Enums;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;

namespace QuaviNia.XTime.AICharacter.Character.Manager;

public class CharactersManager(IGuidGenerator guidGenerator, ICharactersRepository repository) : ITransientDependency
{
    public Task<Characters> CreateAsync(Guid channelId, string title, string thumb, string synopsis, string modelName,
        CharacterType type, EnableDisable status, int sort, string configSerialize)
    {
        // ChannelId is set only here; Set leaves it alone, so updates keep the original channel.
        var model = new Characters(guidGenerator.Create()) { ChannelId = channelId };
        Set(model, title, thumb, synopsis, modelName, type, status, sort, configSerialize);
        // There is no repository call, so inserting the returned character is up to the caller.
        return Task.FromResult(model);
    }

    public async Task<Characters> UpdateAsync(Characters model, string title, string thumb, string synopsis, string modelName,
        CharacterType type, EnableDisable status, int sort, string configSerialize)
    {
        Set(model, title, thumb, synopsis, modelName, type, status, sort, configSerialize);
        // autoSave is true, so the change is written before the entity comes back.
        return await repository.UpdateAsync(model, true).ConfigureAwait(false);
    }

    private static void Set(Characters model, string title, string thumb, string synopsis, string modelName,
        CharacterType type, EnableDisable status, int sort, string configSerialize)
    {
        model.Title = title;
        model.Thumb = thumb;
        model.Synopsis = synopsis;
        model.ModelName = modelName;
        model.Type = type;
        model.Status = status;
        model.Sort = sort;
        // The config arrives already serialized and is stored as given; nothing here parses the
        // string.
        model.ConfigSerialize = configSerialize;
    }
}
