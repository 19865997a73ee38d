/*
 * Integration-test base that starts the host's module graph against a throwaway SQLite database
 * and hands tests services from one shared scope. The constructor builds and initializes the
 * application, opens the scope and signs in UserA; Dispose tears these down in reverse and deletes
 * the database file. The Create helpers go through the real admin and app services, so the data
 * they create passes through the same rules as production calls.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using QuaviNia.XTime.AICharacter.Character;
using QuaviNia.XTime.AICharacter.EntityFrameworkCore;
using QuaviNia.XTime.AICharacter.Host;
using Volo.Abp;
using Admin = QuaviNia.XTime.AICharacter.Character.Admin.Dtos;
using App = QuaviNia.XTime.AICharacter.Character.App.Dtos;

namespace QuaviNia.XTime.AICharacter.Tests;

/// <summary>
/// Boots the modules that the host boots, on a new SQLite file, with user A signed in.
/// </summary>
public abstract class TestBase : IDisposable
{
    /// <summary>
    /// Fixed ids, so tests can sign in as a second user and compare ownership.
    /// </summary>
    protected static readonly Guid UserA = Guid.Parse("aaaaaaaa-0000-0000-0000-00000000000a");
    protected static readonly Guid UserB = Guid.Parse("bbbbbbbb-0000-0000-0000-00000000000b");
    /// <summary>
    /// Same value as AICharacterDbContext.ChannelId, so every helper creates rows in that channel.
    /// </summary>
    protected static readonly Guid Channel = AICharacterDbContext.ChannelId;
    /// <summary>
    /// A fresh GUID file name per instance; xUnit builds a new test class instance per test, so
    /// each test gets its own empty database.
    /// </summary>
    private readonly string _database = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
    private readonly IAbpApplicationWithInternalServiceProvider _application;
    private readonly IServiceScope _scope;

    protected TestBase()
    {
        // The command-line arguments override configuration: telemetry off, and the Default
        // connection string points at the temp file.
        _application = AbpApplicationFactory.Create<HostModule>(options => options.Configuration.CommandLineArgs =
            ["--Abp:Telemetry:IsEnabled=false", $"--ConnectionStrings:Default=Data Source={_database}"]);
        // Must run before any service is resolved from the provider.
        _application.Initialize();
        // One scope for the whole test, so repeated Get calls return the same scoped instances.
        _scope = _application.ServiceProvider.CreateScope();
        SignIn(UserA);
    }

    protected T Get<T>() => _scope.ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// Overwrites CurrentUser:Id in the shared configuration; tests call it again to switch users,
    /// for example to UserB.
    /// </summary>
    protected void SignIn(Guid userId) => Get<IConfiguration>()["CurrentUser:Id"] = userId.ToString();

    /// <summary>
    /// With no category, Categories stays null rather than an empty list.
    /// </summary>
    protected Task<Admin.CharactersCreateResponseDto> CreateSystemCharacterAsync(string title, Enums.EnableDisable status = Enums.EnableDisable.Enable, Guid? category = null) =>
        Get<ICharactersAdminAppService>().InsertAsync(new Admin.CharactersCreateDto
        {
            ChannelId = Channel, Title = title, ModelName = "qwen", Status = status, Categories = category == null ? null : [category.Value]
        });

    /// <summary>
    /// The title is derived from the code, so code "4" gives "voice 4".
    /// </summary>
    protected async Task<Admin.TimbresCreateResponseDto> CreateTimbreAsync(string code, int sort = 0) =>
        await Get<ITimbresAdminAppService>().InsertAsync(new Admin.TimbresCreateDto
        {
            ChannelId = Channel, ThirdPartyAppConfigId = AICharacterDbContext.BaiduAiConfigId, ThirdPartyTimbresCode = code, Title = "voice " + code, Sort = sort
        });

    protected async Task<App.CharacterSettingsCreateResponseDto> CreateSettingAsync(Guid characterId, string systemPromt = "prompt")
    {
        // Each call adds another timbre with code "4", so two settings mean two timbres.
        var timbre = await CreateTimbreAsync("4");
        return await Get<ICharacterSettingsAppService>().InsertAsync(new App.CharacterSettingsCreateDto
        {
            CharacterId = characterId, TimbreId = timbre.Id, SpeedOfSpeech = 5, Volume = 5, SystemNickName = "nick", SystemPromt = systemPromt
        });
    }

    public void Dispose()
    {
        // The scope is disposed before the application that owns its provider.
        _scope.Dispose();
        _application.Dispose();
        // Pooled connections keep the database file open, so the pools are cleared before
        // deletion.
        SqliteConnection.ClearAllPools();
        File.Delete(_database);
    }
}
