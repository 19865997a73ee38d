/*
 * Exercises the admin and user timbre services end to end on the per-test database from TestBase.
 * Each test seeds timbres through CreateTimbreAsync, then checks the results of get, update,
 * paging and delete, including the sort order and the errors for missing ids.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using QuaviNia.XTime.AICharacter.Character;
using QuaviNia.XTime.AICharacter.EntityFrameworkCore;
using QuaviNia.XTime.Enums;
using QuaviNia.XTime.Site.Exceptions;
using Xunit;
using Admin = QuaviNia.XTime.AICharacter.Character.Admin.Dtos;
using App = QuaviNia.XTime.AICharacter.Character.App.Dtos;

namespace QuaviNia.XTime.AICharacter.Tests;

public class TimbreTests : TestBase
{
    [Fact]
    public async Task Admin_creates_gets_updates_pages_and_deletes_a_timbre()
    {
        var service = Get<ITimbresAdminAppService>();
        var created = await CreateTimbreAsync("4");
        // SiteId is filled in by the service, since the create DTO does not set it.
        Assert.Equal(AICharacterDbContext.SiteId, created.SiteId);
        Assert.Equal("voice 4", (await service.GetAsync(created.Id)).Title);

        // Changes the code from "4" to "5" and the title to "Calm", so the filtered page below can
        // only match the updated row.
        await service.UpdateAsync(created.Id, new Admin.TimbresUpdateDto
        {
            ThirdPartyAppConfigId = created.ThirdPartyAppConfigId, ThirdPartyTimbresCode = "5", Title = "Calm", Status = EnableDisable.Enable, IsDefault = true
        });
        // Keyword "Cal" is a partial match for "Calm"; every other filter must also hold for the
        // row to appear.
        var page = await service.GetPageAsync(new Admin.TimbresPageRequestDto
        {
            ChannelId = Channel, IsDefault = true, Status = EnableDisable.Enable, ThirdPartyAppConfigId = AICharacterDbContext.BaiduAiConfigId, Keyword = "Cal"
        });
        Assert.Equal("5", Assert.Single(page.Items).ThirdPartyTimbresCode);

        await service.DeleteAsync(created.Id);
        // Once a timbre is deleted, GetAsync on its id throws instead of returning null.
        await Assert.ThrowsAsync<DataNotExistsErrorException>(() => service.GetAsync(created.Id));
    }

    [Fact]
    public async Task Admin_timbre_page_is_sorted_with_each_app_config_title()
    {
        await CreateTimbreAsync("1", sort: 1);
        await CreateTimbreAsync("9", sort: 9);

        var page = await Get<ITimbresAdminAppService>().GetPageAsync(new Admin.TimbresPageRequestDto { ChannelId = Channel });

        // Items come back by descending Sort: 9 before 1.
        Assert.Equal(["9", "1"], page.Items.Select(x => x.ThirdPartyTimbresCode));
        Assert.All(page.Items, x => Assert.Equal(AICharacterDbContext.BaiduAiConfigId, x.ThirdPartyAppConfig.Id));
        Assert.All(page.Items, x => Assert.Equal("百度智能云语音", x.ThirdPartyAppConfig.Title));
        // An unknown channel returns an empty page, not an error.
        Assert.Empty((await Get<ITimbresAdminAppService>().GetPageAsync(new Admin.TimbresPageRequestDto { ChannelId = Guid.NewGuid() })).Items);
        // Updating an unknown id throws even with an empty DTO.
        await Assert.ThrowsAsync<DataNotExistsErrorException>(() => Get<ITimbresAdminAppService>().UpdateAsync(Guid.NewGuid(), new Admin.TimbresUpdateDto()));
    }

    [Fact]
    public async Task User_lists_a_channels_timbres_highest_sort_first()
    {
        await CreateTimbreAsync("1", sort: 1);
        await CreateTimbreAsync("9", sort: 9);
        await CreateTimbreAsync("5", sort: 5);

        // PageSize 2 over three timbres returns only the first page.
        var page = await Get<ITimbresAppService>().GetPageAsync(new App.TimbresPageRequestDto { ChannelId = Channel, PageSize = 2 });

        // TotalCount counts all three rows. The timbre with sort 1 falls to the next page.
        Assert.Equal(3, page.TotalCount);
        Assert.Equal(["9", "5"], page.Items.Select(x => x.ThirdPartyTimbresCode));
    }
}
