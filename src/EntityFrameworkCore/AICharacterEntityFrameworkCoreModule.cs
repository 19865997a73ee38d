/*
 * Registers the SQLite context for injection during service configuration. At initialization it
 * opens a scope so it can resolve that scoped context and build the database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Modularity;

namespace QuaviNia.XTime.AICharacter.EntityFrameworkCore;

/// <summary>
/// 数据层：SQLite，连接串取自 ConnectionStrings:Default；新数据库在启动时建表并写入种子数据
/// </summary>
[DependsOn(typeof(AICharacterDomainModule))]
public class AICharacterEntityFrameworkCoreModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // When no connection string is configured, a local AICharacter.db file is used.
        var connectionString = context.Services.GetConfiguration()["ConnectionStrings:Default"] ?? "Data Source=AICharacter.db";
        context.Services.AddDbContext<AICharacterDbContext>(options => options.UseSqlite(connectionString));
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        using var scope = context.ServiceProvider.CreateScope();
        // EnsureCreated builds only a database that doesn't yet exist; an existing one keeps its
        // schema and data, and no migrations are applied.
        scope.ServiceProvider.GetRequiredService<AICharacterDbContext>().Database.EnsureCreated();
    }
}
