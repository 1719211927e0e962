// Stand-in for the third-party Transitionals library, a WPF transition renderer that no
// registry serves. Only what SmartSignage calls is here, and no effect is animated.
using System.Windows;

namespace Transitionals
{
    /// <summary>
    /// A transition effect; Duration is how long the effect would run.
    /// </summary>
    public class Transition
    {
        public Duration Duration { get; set; }
    }
}

namespace Transitionals.Transitions
{
    public class CheckerboardTransition : Transition { }
    public class DiagonalWipeTransition : Transition { }
    public class DiamondsTransition : Transition { }
    public class DoorTransition : Transition { }
    public class DotsTransition : Transition { }
    public class DoubleRotateWipeTransition : Transition { }
    public class ExplosionTransition : Transition { }
    public class FadeTransition : Transition { }
    public class FadeAndBlurTransition : Transition { }
    public class FadeAndGrowTransition : Transition { }
    public class FlipTransition : Transition { }
    public class HorizontalBlindsTransition : Transition { }
    public class HorizontalWipeTransition : Transition { }
    public class MeltTransition : Transition { }
    public class PageTransition : Transition { }
    public class RollTransition : Transition { }
    public class RotateTransition : Transition { }
    public class RotateWipeTransition : Transition { }
    public class StarTransition : Transition { }
    public class TranslateTransition : Transition { }
    public class VerticalBlindsTransition : Transition { }
    public class VerticalWipeTransition : Transition { }
}
