using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElneRex;
using ElneRex.Helpers;
using ElneRex.ServiceRegionControllers;
using ElneRex.ViewModels;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models;
using Fenberia.Data.Models.NPData;
using GameUpdateService.Updaters.Lineage1;
using Xunit;

namespace Program.Tests.ElneRex
{
    public class RegionControllerTests
    {
        private static readonly ServiceRegion Other = new ServiceRegion { Id = "OTHER" };

        /// <summary>The launcher's service layer as the controller reads it: groups of the game-info service, the account's roles.</summary>
        private class Service : ILauncherService
        {
            public IList<GameGroup> Groups = new List<GameGroup>
            {
                Group("ncs-home", ServiceRegion.NCS, ServiceRegion.NCS),
                Group("ncs-foreign", ServiceRegion.NCS, Other),
                Group("brilelin", ServiceRegion.BRILELIN, ServiceRegion.BRILELIN),
            };
            public IEnumerable<MyRoles> Roles = new MyRoles[0];
            public ServiceRegion ServiceRegion { get; set; }
            public event EventHandler LauncherReady;
            public Task<Launcher> GetLauncherAsync() => throw new NotSupportedException();
            public ServiceRegion GetServiceRegion() => ServiceRegion;
            public PublishContinentData GetPublishContinent() => throw new NotSupportedException();
            public Task<IEnumerable<MyRoles>> GetMyRolesAsync() => Task.FromResult(Roles);
            public IList<GameGroup> GetGameGroups(Func<GameGroup, bool> filter) => Groups.Where(filter).ToList();
        }

        private class Provider : ILauncherServiceProvider
        {
            public readonly Service Service = new Service();
            public LoginResult LoginResult { get; set; }
            public Task<IEnumerable<MyRoles>> GetLauncherRolesAsync() => throw new NotSupportedException();
            public Task<IList<GameGroup>> GetGameGroupAsync(bool needRefresh = false, Predicate<Game> gamefilter = null) => throw new NotSupportedException();
            public Task<string> tokenConvert(string sid) => throw new NotSupportedException();
            ILauncherService ILauncherServiceProvider.LauncherService => Service;
        }

        private static GameGroup Group(string key, ServiceRegion groupRegion, ServiceRegion gameRegion)
        {
            return new GameGroup { Key = key, ServiceRegion = groupRegion, Games = new List<Game> { new Game { GameId = key, ServiceRegion = gameRegion } } };
        }

        private static async Task<string[]> Keys(Provider provider)
        {
            return (await new NCSController(provider).ReloadGameGroupAsync()).Select(g => g.Key).ToArray();
        }

        [Fact]
        public async Task MemberSeesOnlyGroupsWithGamesOfTheRegion()
        {
            var provider = new Provider();
            provider.Service.Roles = new[] { MyRoles.Member, MyRoles.Staff };

            Assert.Equal(new[] { "ncs-home" }, await Keys(provider));
            Assert.False(await new NCSController(provider).GetHasInHouseRole());
        }

        [Fact]
        public async Task StaffSeesEveryGroupOfTheChosenRegionAndIsInHouse()
        {
            var provider = new Provider();
            provider.Service.Roles = new[] { MyRoles.Staff };
            provider.Service.ServiceRegion = ServiceRegion.BRILELIN;

            Assert.Equal(new[] { "brilelin" }, await Keys(provider));
            provider.Service.ServiceRegion = null;
            Assert.Equal(new[] { "ncs-home", "ncs-foreign" }, await Keys(provider));
            Assert.True(await new NCSController(provider).GetHasInHouseRole());
        }

        [Fact]
        public async Task ShippedCatalogueGivesAMemberTheGroupOfItsRegionWithItsL1Games()
        {
            var provider = new Provider();
            using (var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Data", "Game.dll")))
                provider.Service.Groups = GameCatalogLoader.Read(stream);
            provider.Service.Roles = new[] { MyRoles.Member };

            var group = Assert.Single(await new NCSController(provider).ReloadGameGroupAsync());
            Assert.Equal(new[] { "L1", "L1TEST" }, group.Games.Select(g => g.GameId));
            Assert.Same(group.Games[0], group.SelectedGame);
            Assert.All(group.Games, g => Assert.IsType<L1GameUpdater>(GameUpdaterRepository.CreateGameUpdaterInstance(g)));
            // each game brings the pages of its menu box
            Assert.Equal(new[] { "http://127.0.0.1/games/l1", "http://127.0.0.1/games/l1/news" }, group.SelectedGame.MenuItems.Select(m => m.Url));
            Assert.All(group.Games, g => Assert.Equal(new[] { "Home", "News" }, g.MenuItems.Select(m => m.Title)));
        }
    }
}
