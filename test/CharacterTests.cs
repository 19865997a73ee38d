/*
 * Drives the character admin, user and setting services end to end through services resolved with
 * Get, checking creation, reads, paging filters, deletion and the exceptions each case raises.
 * Calls start as UserA, as the creator check shows. SignIn switches to UserB to check that one
 * user's characters and settings are hidden from or refused to another. Characters and settings
 * come from the shared helpers CreateSystemCharacterAsync and CreateSettingAsync, all in Channel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using QuaviNia.XTime.AICharacter.Character;
using QuaviNia.XTime.AICharacter.Enum.Characters;
using QuaviNia.XTime.AICharacter.Exceptions;
using QuaviNia.XTime.Enums;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Site.Site;
using Xunit;
using Admin = QuaviNia.XTime.AICharacter.Character.Admin.Dtos;
using App = QuaviNia.XTime.AICharacter.Character.App.Dtos;

namespace QuaviNia.XTime.AICharacter.Tests;

public class CharacterTests : TestBase
{
    /// <summary>
    /// A fixed id, so the same value can be written into characters and later used as a page
    /// filter.
    /// </summary>
    private static readonly Guid Category = Guid.Parse("cccccccc-0000-0000-0000-00000000000c");

    [Fact]
    public async Task Module_boots_with_seeded_channel_and_every_service()
    {
        var channel = await Get<IChannelsAppService>().GetAsync(Channel);
        // The seeded channel's config must hold exactly one third-party app entry, keyed "chat";
        // Single throws otherwise.
        Assert.Equal("chat", channel.Config.ThirdPartyApp.Single().Key);
        Assert.NotNull(Get<ICharacterCategoriesAppService>());
        // An unknown channel id gives null, unlike the character services, which throw
        // DataNotExistsErrorException.
        Assert.Null(await Get<IChannelsAppService>().GetAsync(Guid.NewGuid()));
    }

    [Fact]
    public async Task Admin_creates_reads_updates_pages_and_deletes_a_character()
    {
        var service = Get<ICharactersAdminAppService>();
        var created = await service.InsertAsync(new Admin.CharactersCreateDto
        {
            ChannelId = Channel, Title = "Helper", ModelName = "qwen", Status = EnableDisable.Enable,
            Config = new() { ["greeting"] = "hi" }, Categories = [Category]
        });
        // The dto sets no Type: the admin service gives every character it creates
        // CharacterType.Server.
        Assert.Equal(CharacterType.Server, created.Type);
        // CreatorId is filled from the signed-in user on insert, so it matches the user the test
        // runs as.
        Assert.Equal(UserA, created.CreatorId);

        var read = await service.SelectAsync(created.Id);
        Assert.Equal([Category], read.Categories);
        Assert.Equal("hi", read.Config["greeting"]);

        var updated = await service.UpdateAsync(created.Id, new Admin.CharactersUpdateDto { Title = "Guide", Status = EnableDisable.Disable, Sort = 3 });
        Assert.Equal("Guide", updated.Title);

        // Every filter here must match the updated character: Keyword "Gui" is found in the new
        // title "Guide", and Status matches the Disable just set.
        var page = await service.GetPageAsync(new Admin.CharactersPageRequestDto
        {
            ChannelId = Channel, Status = EnableDisable.Disable, Type = CharacterType.Admin, Keyword = "Gui", CategoryId = Category
        });
        Assert.Equal(created.Id, Assert.Single(page.Items).Id);

        await service.DeleteAsync(created.Id);
        // A deleted character throws on read rather than reading as null.
        await Assert.ThrowsAsync<DataNotExistsErrorException>(() => service.SelectAsync(created.Id));
    }

    [Fact]
    public async Task Admin_delete_is_refused_while_a_setting_uses_the_character()
    {
        var character = await CreateSystemCharacterAsync("Used");
        var setting = await CreateSettingAsync(character.Id);

        // Delete is refused while a setting points at the character. Removing the setting first
        // lets the same delete succeed, so the order of the last two calls matters.
        await Assert.ThrowsAsync<CharacterInUseErrorException>(() => Get<ICharactersAdminAppService>().DeleteAsync(character.Id));
        await Get<ICharacterSettingsAppService>().DeleteAsync(setting.Id);
        await Get<ICharactersAdminAppService>().DeleteAsync(character.Id);
    }

    [Fact]
    public async Task Admin_page_filters_by_category_and_missing_ids_throw()
    {
        var inCategory = await CreateSystemCharacterAsync("One", category: Category);
        await CreateSystemCharacterAsync("Two");
        var service = Get<ICharactersAdminAppService>();

        // Of the two characters, only the one made with Category comes back when filtering by it.
        var page = await service.GetPageAsync(new Admin.CharactersPageRequestDto { ChannelId = Channel, CategoryId = Category });
        Assert.Equal(inCategory.Id, Assert.Single(page.Items).Id);
        Assert.Empty((await service.GetPageAsync(new Admin.CharactersPageRequestDto { ChannelId = Channel, CategoryId = Guid.NewGuid() })).Items);
        // With no category filter both are counted, so this relies on each test starting with no
        // other characters in Channel.
        Assert.Equal(2, (await service.GetPageAsync(new Admin.CharactersPageRequestDto { ChannelId = Channel })).TotalCount);

        // Select, update and delete all throw DataNotExistsErrorException for an id that was never
        // created.
        await Assert.ThrowsAsync<DataNotExistsErrorException>(() => service.SelectAsync(Guid.NewGuid()));
        await Assert.ThrowsAsync<DataNotExistsErrorException>(() => service.UpdateAsync(Guid.NewGuid(), new Admin.CharactersUpdateDto()));
        await Assert.ThrowsAsync<DataNotExistsErrorException>(() => service.DeleteAsync(Guid.NewGuid()));
    }

    [Fact]
    public async Task User_creates_reads_updates_and_deletes_own_character()
    {
        var service = Get<ICharactersAppService>();
        var created = await service.InsertAsync(new App.CharactersCreateDto { ChannelId = Channel, Title = "Mine", Status = EnableDisable.Enable, Categories = [Category] });
        // The user service gives its characters CharacterType.Client, not Server as the admin
        // service does.
        Assert.Equal(CharacterType.Client, created.Type);

        Assert.Equal([Category], (await service.SelectAsync(created.Id)).Categories);
        Assert.Equal("Renamed", (await service.UpdateAsync(created.Id, new App.CharactersUpdateDto { Title = "Renamed" })).Title);
        await service.DeleteAsync(created.Id);
        await Assert.ThrowsAsync<DataNotExistsErrorException>(() => service.SelectAsync(created.Id));
    }

    [Fact]
    public async Task Another_users_character_is_refused_on_read_and_invisible_to_update_and_delete()
    {
        var mine = await Get<ICharactersAppService>().InsertAsync(new App.CharactersCreateDto { ChannelId = Channel, Title = "Mine" });
        SignIn(UserB);
        var service = Get<ICharactersAppService>();

        // Reading another user's character is refused with CharacterCantUseErrorException. Update
        // and delete instead behave as if the character were absent and throw
        // DataNotExistsErrorException.
        await Assert.ThrowsAsync<CharacterCantUseErrorException>(() => service.SelectAsync(mine.Id));
        await Assert.ThrowsAsync<DataNotExistsErrorException>(() => service.UpdateAsync(mine.Id, new App.CharactersUpdateDto { Title = "x" }));
        await Assert.ThrowsAsync<DataNotExistsErrorException>(() => service.DeleteAsync(mine.Id));
    }

    [Fact]
    public async Task User_page_shows_enabled_system_characters_and_own_only()
    {
        var enabled = await CreateSystemCharacterAsync("System on");
        await CreateSystemCharacterAsync("System off", EnableDisable.Disable);
        var own = await Get<ICharactersAppService>().InsertAsync(new App.CharactersCreateDto { ChannelId = Channel, Title = "Own" });
        SignIn(UserB);
        await Get<ICharactersAppService>().InsertAsync(new App.CharactersCreateDto { ChannelId = Channel, Title = "Other" });
        // Switch back so the page below is seen by UserA, who owns "Own" but not "Other".
        SignIn(UserA);

        var page = await Get<ICharactersAppService>().GetPageAsync(new App.CharactersPageRequestDto { ChannelId = Channel });

        // Expected: the enabled system character plus UserA's own. The disabled system character
        // and UserB's character are left out. Both sides are sorted because page order is not
        // asserted.
        Assert.Equal(new[] { enabled.Id, own.Id }.Order(), page.Items.Select(x => x.Id).Order());
        Assert.Equal(2, page.TotalCount);
        // A category no character has empties the page rather than being ignored.
        Assert.Empty((await Get<ICharactersAppService>().GetPageAsync(new App.CharactersPageRequestDto { ChannelId = Channel, CategoryId = Guid.NewGuid() })).Items);
    }

    [Fact]
    public async Task User_creates_reads_updates_pages_and_deletes_a_setting()
    {
        var character = await CreateSystemCharacterAsync("Helper", category: Category);
        var created = await CreateSettingAsync(character.Id);
        // CreateSettingAsync is given only a character id, yet the setting ends up in Channel.
        Assert.Equal(Channel, created.ChannelId);
        var service = Get<ICharacterSettingsAppService>();

        Assert.Equal("Helper", (await service.SelectAsync(created.Id)).Character.Title);
        // TimbreId is passed back unchanged from the created setting while the nickname and status
        // change.
        var updated = await service.UpdateAsync(created.Id, new App.CharacterSettingsUpdateDto { TimbreId = created.TimbreId, SystemNickName = "Buddy", Status = XTime.Enum.Status.Disable });
        Assert.Equal("Buddy", updated.SystemNickName);

        // Keyword "Bud" matches the new SystemNickName "Buddy". Type Server and CategoryId match
        // through the system character the setting uses, so exactly one setting is expected.
        var page = await service.GetPageAsync(new App.CharacterSettingsPageRequestDto
        {
            Status = XTime.Enum.Status.Disable, Type = CharacterType.Server, Keyword = "Bud", CategoryId = Category
        });
        Assert.Equal("Helper", Assert.Single(page.Items).Character.Title);
        Assert.Empty((await service.GetPageAsync(new App.CharacterSettingsPageRequestDto { CategoryId = Guid.NewGuid() })).Items);

        await service.DeleteAsync(created.Id);
        await Assert.ThrowsAsync<DataNotExistsErrorException>(() => service.SelectAsync(created.Id));
    }

    [Fact]
    public async Task Another_users_setting_reads_as_missing()
    {
        var setting = await CreateSettingAsync((await CreateSystemCharacterAsync("Helper")).Id);
        SignIn(UserB);
        var service = Get<ICharacterSettingsAppService>();

        // Another user's setting reads as missing (DataNotExistsErrorException), unlike another
        // user's character, which is refused. Their page is empty.
        await Assert.ThrowsAsync<DataNotExistsErrorException>(() => service.SelectAsync(setting.Id));
        await Assert.ThrowsAsync<DataNotExistsErrorException>(() => service.DeleteAsync(setting.Id));
        Assert.Empty((await service.GetPageAsync(new App.CharacterSettingsPageRequestDto())).Items);
    }
}
