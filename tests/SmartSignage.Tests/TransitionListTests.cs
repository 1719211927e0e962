using System;
using System.Linq;
using Ralvanex.Products.Fdse.Transition;
using Xunit;

namespace SmartSignage.Tests
{
    public class TransitionListTests
    {
        [Fact]
        public void EveryEntryMapsBackToItsOwnType()
        {
            var list = new TransitionList();

            // Every listed name must map back to its own type, so names must be unique.
            foreach (var definition in list)
            {
                Assert.Equal(definition.TransitionType, TransitionNames.GetTransitionType(definition.Name));
            }
            // Comparing both sorted sequences requires each enum value to appear in the list
            // exactly once.
            Assert.Equal(Enum.GetValues<TransitionTypes>().OrderBy(t => t), list.Select(d => d.TransitionType).OrderBy(t => t));
        }

        [Fact]
        public void AnUnknownNameGivesFade()
        {
            // An unrecognised name falls back to Fade instead of throwing.
            Assert.Equal(TransitionTypes.Fade, TransitionNames.GetTransitionType("unknown"));
        }

        [Fact]
        public void OnlySomeTransitionsHaveADuration()
        {
            Assert.True(TransitionUtility.HasDuration(TransitionTypes.Fade));
            Assert.False(TransitionUtility.HasDuration(TransitionTypes.Checkerboard));
        }
    }
}
