/*
 * Stored code and credentials for one external service provider, scoped to a site, together with
 * its repository contract.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Site.Common;

/// <summary>
/// 第三方应用配置，Code 为服务商代码（如 "ali-bailian"、"baidu-ai"）
/// </summary>
public class ThirdPartyAppConfigs(Guid id) : Entity<Guid>(id)
{
    /// <summary>
    /// Timbres created against this config copy this SiteId.
    /// </summary>
    public Guid SiteId { get; set; }
    public string Title { get; set; }
    public string Code { get; set; }
    public string APIKey { get; set; }
    public string SecretKey { get; set; }
    public string AppID { get; set; }
}

public interface IThirdPartyAppConfigsRepository : IRepository<ThirdPartyAppConfigs, Guid>
{
}
