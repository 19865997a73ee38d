/*
 * Admin lookup of one third-party app config. The service queries the repository by id and copies
 * every column into a DTO by hand, including APIKey, SecretKey and AppID.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Site.Common;

public class ThirdPartyAppConfigsDto
{
    public Guid Id { get; set; }
    public Guid SiteId { get; set; }
    public string Title { get; set; }
    public string Code { get; set; }
    public string APIKey { get; set; }
    public string SecretKey { get; set; }
    public string AppID { get; set; }
}

public interface IThirdPartyAppConfigsAdminAppService
{
    /// <summary>
    /// 获取第三方应用配置，不存在时返回 null
    /// </summary>
    Task<ThirdPartyAppConfigsDto> SelectAsync(Guid id);
}

public class ThirdPartyAppConfigsAdminAppService(IThirdPartyAppConfigsRepository repository)
    : ApplicationService, IThirdPartyAppConfigsAdminAppService
{
    public async Task<ThirdPartyAppConfigsDto> SelectAsync(Guid id)
    {
        var model = await repository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
        // Unlike the managers' lookups, a missing record is not an error here, so callers must
        // check for null.
        return model == null ? null : new ThirdPartyAppConfigsDto
        {
            Id = model.Id,
            SiteId = model.SiteId,
            Title = model.Title,
            Code = model.Code,
            APIKey = model.APIKey,
            SecretKey = model.SecretKey,
            AppID = model.AppID
        };
    }
}
