/*
 * Reads a channel row and turns its stored JSON config into a DTO. GetAsync looks the row up by id
 * through IChannelsRepository. It then deserializes ConfigSerialize with Newtonsoft.Json into
 * ChannelsConfigDto, whose ThirdPartyApp entries each pair a purpose key with a dictionary of
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Site.Site;

/// <summary>
/// 频道，配置以 JSON 保存
/// </summary>
public class Channels(Guid id) : Entity<Guid>(id)
{
    /// <summary>
    /// JSON of a ChannelsConfigDto; may be null, which GetAsync turns into a null Config.
    /// </summary>
    public string ConfigSerialize { get; set; }
}

public interface IChannelsRepository : IRepository<Channels, Guid>
{
}

public class ChannelsDto
{
    public Guid Id { get; set; }
    public ChannelsConfigDto Config { get; set; }
}

public class ChannelsConfigDto
{
    /// <summary>
    /// 第三方应用：Key 为用途（如 "chat"），Value 的值为第三方应用配置 Id
    /// </summary>
    public List<ChannelsThirdPartyAppDto> ThirdPartyApp { get; set; }
}

public class ChannelsThirdPartyAppDto
{
    public string Key { get; set; }
    /// <summary>
    /// In the tests, each key is a third-party config code and each value is that config's id as
    /// text.
    /// </summary>
    public Dictionary<string, string> Value { get; set; }
}

public interface IChannelsAppService
{
    /// <summary>
    /// 获取频道，不存在时返回 null
    /// </summary>
    Task<ChannelsDto> GetAsync(Guid id);
}

public class ChannelsAppService(IChannelsRepository repository) : ApplicationService, IChannelsAppService
{
    public async Task<ChannelsDto> GetAsync(Guid id)
    {
        // A missing id gives null rather than an exception, so callers must check the result.
        var model = await repository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
        return model == null ? null : new ChannelsDto
        {
            Id = model.Id,
            Config = model.ConfigSerialize == null ? null : JsonConvert.DeserializeObject<ChannelsConfigDto>(model.ConfigSerialize)
        };
    }
}
