/*
 * Builds and edits timbres, each tied to a third-party app config. CreateAsync checks that the
 * config exists, takes the timbre's site from it and returns the timbre unsaved for the caller to
 * insert. UpdateAsync applies the same Set and saves at once.
 */
using System;
using System.Threading.Tasks;
using QuaviNia.XTime.Enums;
using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.Exceptions;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;

namespace QuaviNia.XTime.AICharacter.Character.Manager;

public class TimbresManager(IGuidGenerator guidGenerator, IThirdPartyAppConfigsRepository thirdPartyAppConfigsRepository,
    ITimbresRepository repository) : ITransientDependency
{
    /// <summary>
    /// 新音色的站点取自其第三方应用配置
    /// </summary>
    public async Task<Timbres> CreateAsync(Guid channelId, Guid thirdPartyAppConfigId, string thirdPartyTimbresCode, string title,
        string synopsis, string demo, EnableDisable status, bool isDefault, int sort)
    {
        var thirdPartyAppConfig = await thirdPartyAppConfigsRepository.FirstOrDefaultAsync(x => x.Id == thirdPartyAppConfigId).ConfigureAwait(false);
        if (thirdPartyAppConfig == null)
        {
            // Creation fails with a not-exists error naming thirdPartyAppConfigId when no config
            // has that id.
            throw new DataNotExistsErrorException(nameof(thirdPartyAppConfigId));
        }
        // SiteId comes from the config and ChannelId from the caller; these are the only places
        // either is assigned.
        var model = new Timbres(guidGenerator.Create()) { SiteId = thirdPartyAppConfig.SiteId, ChannelId = channelId };
        Set(model, thirdPartyAppConfigId, thirdPartyTimbresCode, title, synopsis, demo, status, isDefault, sort);
        return model;
    }

    public async Task<Timbres> UpdateAsync(Timbres model, Guid thirdPartyAppConfigId, string thirdPartyTimbresCode, string title,
        string synopsis, string demo, EnableDisable status, bool isDefault, int sort)
    {
        // Set covers every field except SiteId and ChannelId, so those keep their creation values.
        Set(model, thirdPartyAppConfigId, thirdPartyTimbresCode, title, synopsis, demo, status, isDefault, sort);
        // autoSave is true, so the update is written before the entity is returned.
        return await repository.UpdateAsync(model, true).ConfigureAwait(false);
    }

    private static void Set(Timbres model, Guid thirdPartyAppConfigId, string thirdPartyTimbresCode, string title,
        string synopsis, string demo, EnableDisable status, bool isDefault, int sort)
    {
        model.ThirdPartyAppConfigId = thirdPartyAppConfigId;
        model.ThirdPartyTimbresCode = thirdPartyTimbresCode;
        model.Title = title;
        model.Synopsis = synopsis;
        model.Demo = demo;
        model.Status = status;
        model.IsDefault = isDefault;
        model.Sort = sort;
    }
}
