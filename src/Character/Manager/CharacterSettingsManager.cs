/*
 * Builds and changes character settings. CreateAsync looks up the character to copy its channel,
 * fills the other fields through Set and returns the entity unsaved, so the caller must insert it.
 * UpdateAsync runs the same Set and then saves at once. Sharing Set keeps the editable fields
 * identical for create and update.
 */
using System;
using System.Threading.Tasks;
using QuaviNia.XTime.Enum;
using QuaviNia.XTime.Site.Exceptions;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;

namespace QuaviNia.XTime.AICharacter.Character.Manager;

public class CharacterSettingsManager(IGuidGenerator guidGenerator, ICharactersRepository charactersRepository,
    ICharacterSettingsRepository repository) : ITransientDependency
{
    /// <summary>
    /// 新设置的频道取自其角色
    /// </summary>
    public async Task<CharacterSettings> CreateAsync(Guid characterId, Guid timbreId, int speedOfSpeech, int tone, int volume,
        Guid userId, string userNickName, string systemNickName, string userPrompt, string systemPromt, Status status, int sort)
    {
        var character = await charactersRepository.FirstOrDefaultAsync(x => x.Id == characterId).ConfigureAwait(false);
        if (character == null)
        {
            // A missing character stops creation with a not-exists error that names the
            // characterId argument.
            throw new DataNotExistsErrorException(nameof(characterId));
        }
        // Only this path sets ChannelId, CharacterId and UserId; Set never touches them.
        var model = new CharacterSettings(guidGenerator.Create())
        {
            ChannelId = character.ChannelId,
            CharacterId = characterId,
            UserId = userId
        };
        Set(model, timbreId, speedOfSpeech, tone, volume, userNickName, systemNickName, userPrompt, systemPromt, status, sort);
        return model;
    }

    public async Task<CharacterSettings> UpdateAsync(CharacterSettings model, Guid timbreId, int speedOfSpeech, int tone, int volume,
        string userNickName, string systemNickName, string userPrompt, string systemPromt, Status status, int sort)
    {
        // Because Set skips ChannelId, CharacterId and UserId, an update cannot move a setting to
        // another character, channel or user.
        Set(model, timbreId, speedOfSpeech, tone, volume, userNickName, systemNickName, userPrompt, systemPromt, status, sort);
        // The true argument is ABP's autoSave flag, so the change is written before the updated
        // entity is returned.
        return await repository.UpdateAsync(model, true).ConfigureAwait(false);
    }

    private static void Set(CharacterSettings model, Guid timbreId, int speedOfSpeech, int tone, int volume,
        string userNickName, string systemNickName, string userPrompt, string systemPromt, Status status, int sort)
    {
        model.TimbreId = timbreId;
        model.SpeedOfSpeech = speedOfSpeech;
        model.Tone = tone;
        model.Volume = volume;
        model.UserNickName = userNickName;
        model.SystemNickName = systemNickName;
        model.UserPrompt = userPrompt;
        model.SystemPromt = systemPromt;
        model.Status = status;
        model.Sort = sort;
    }
}
