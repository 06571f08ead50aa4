using ElneRex;
using ElneRex.Validator;
using Fenberia.Data;
using Xunit;

namespace Program.Tests.ElneRex
{
    public class GameRatingAgeValidatorTests
    {
        private static GameRatingAgeValidator KoreanValidator()
        {
            LauncherService.Instance.ServiceRegion = new ServiceRegion { Type = ServiceRegionType.KOR };
            return GameRatingAgeValidator.Instance;
        }

        [Fact]
        public void PlayerYoungerThanTheGamesRatingIsRefused()
        {
            var validator = KoreanValidator();

            Assert.False(validator.ValidateUserAge(14, 15, out _));
            Assert.False(validator.ValidateUserAge(17, 18, out _));
            Assert.False(validator.IsAdult(17));
        }

        [Fact]
        public void PlayerOfTheRatedAgeMayPlay()
        {
            var validator = KoreanValidator();

            Assert.True(validator.ValidateUserAge(15, 15, out string message));
            Assert.Null(message);
            Assert.True(validator.IsAdult(18));
        }
    }
}
