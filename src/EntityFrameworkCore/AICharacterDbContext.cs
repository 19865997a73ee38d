/*
 * EF Core context for the character entities plus third-party configs and channels. Fixed ids let
 * seed rows refer to each other, since the channel's config JSON embeds the Ali Bailian config id
 * under its chat key. HasData rows reach a database only when it is built, which happens here
 * through EnsureCreated.
 */
using System;
using Microsoft.EntityFrameworkCore;
using QuaviNia.XTime.AICharacter.Character;
using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.Site;

namespace QuaviNia.XTime.AICharacter.EntityFrameworkCore;

public class AICharacterDbContext(DbContextOptions<AICharacterDbContext> options) : DbContext(options)
{
    /// <summary>
    /// These ids are fixed so that seed rows and code find the same records on every freshly
    /// created database.
    /// </summary>
    public static readonly Guid SiteId = Guid.Parse("11111111-1111-1111-1111-111111111111");
    public static readonly Guid ChannelId = Guid.Parse("22222222-2222-2222-2222-222222222222");
    public static readonly Guid AliBailianConfigId = Guid.Parse("33333333-3333-3333-3333-333333333333");
    public static readonly Guid BaiduAiConfigId = Guid.Parse("44444444-4444-4444-4444-444444444444");

    public DbSet<Characters> Characters { get; set; }
    public DbSet<CharacterSettings> CharacterSettings { get; set; }
    public DbSet<CharacterCategories> CharacterCategories { get; set; }
    public DbSet<Timbres> Timbres { get; set; }
    public DbSet<ThirdPartyAppConfigs> ThirdPartyAppConfigs { get; set; }
    public DbSet<Channels> Channels { get; set; }

    /// <summary>
    /// 种子数据：一个频道（其 "chat" 指向 "ali-bailian"）与两个第三方应用配置；密钥为占位值
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Both configs share the seeded SiteId, so timbres created against either one inherit that
        // site.
        modelBuilder.Entity<ThirdPartyAppConfigs>().HasData(
            new ThirdPartyAppConfigs(AliBailianConfigId)
            {
                SiteId = SiteId, Title = "阿里云百炼", Code = "ali-bailian", APIKey = "dashscope-api-key", SecretKey = "", AppID = ""
            },
            new ThirdPartyAppConfigs(BaiduAiConfigId)
            {
                SiteId = SiteId, Title = "百度智能云语音", Code = "baidu-ai", APIKey = "baidu-api-key", SecretKey = "baidu-secret-key", AppID = "baidu-app-id"
            });
        // The id is spliced into the JSON text; Guid.ToString() gives the hyphenated form inside
        // the quotes, so the value parses back as a Guid string.
        modelBuilder.Entity<Channels>().HasData(new Channels(ChannelId)
        {
            ConfigSerialize = "{\"ThirdPartyApp\":[{\"Key\":\"chat\",\"Value\":{\"ali-bailian\":\"" + AliBailianConfigId + "\"}}]}"
        });
    }
}
