/*
 * Maps each TransitionTypes value to the Transitionals effect that renders it, and to a flag
 * saying whether that type has a duration. The two switches list the same members and must be kept
 * in step. A member added to TransitionTypes but missing here is drawn as a fade by
 * GetTransitionObj, yet HasDuration reports false for it.
 */
using Ralvanex.Products.Fdse.Properties;

namespace Ralvanex.Products.Fdse.Transition
{
    public class TransitionUtility
    {
        /// <summary>
        /// Returns a new transition object on every call, so callers never share an instance. None
        /// returns null, meaning no effect, and any value without a case falls back to a new
        /// FadeTransition.
        /// </summary>
        public static Transitionals.Transition GetTransitionObj(TransitionTypes transitionType)
        {
            switch (transitionType)
            {
                case TransitionTypes.Checkerboard:
                    return new Transitionals.Transitions.CheckerboardTransition();

                case TransitionTypes.DiagonalWipe:
                    return new Transitionals.Transitions.DiagonalWipeTransition();

                case TransitionTypes.Diamonds:
                    return new Transitionals.Transitions.DiamondsTransition();

                case TransitionTypes.Door:
                    return new Transitionals.Transitions.DoorTransition();

                case TransitionTypes.Dots:
                    return new Transitionals.Transitions.DotsTransition();

                case TransitionTypes.DoubleRotateWipe:
                    return new Transitionals.Transitions.DoubleRotateWipeTransition();

                case TransitionTypes.Explosion:
                    return new Transitionals.Transitions.ExplosionTransition();

                case TransitionTypes.Fade:
                    return new Transitionals.Transitions.FadeTransition();

                case TransitionTypes.FadeAndBlur:
                    return new Transitionals.Transitions.FadeAndBlurTransition();

                case TransitionTypes.FadeAndGrow:
                    return new Transitionals.Transitions.FadeAndGrowTransition();

                case TransitionTypes.Flip:
                    return new Transitionals.Transitions.FlipTransition();
                
                case TransitionTypes.HorizontalBlinds:
                    return new Transitionals.Transitions.HorizontalBlindsTransition();
                
                case TransitionTypes.HorizontalWipe:
                    return new Transitionals.Transitions.HorizontalWipeTransition();
                
                case TransitionTypes.Melt:
                    return new Transitionals.Transitions.MeltTransition();

                case TransitionTypes.Page:
                    return new Transitionals.Transitions.PageTransition();

                case TransitionTypes.Roll:
                    return new Transitionals.Transitions.RollTransition();
                
                case TransitionTypes.Rotate:
                    return new Transitionals.Transitions.RotateTransition();
                
                case TransitionTypes.RotateWipe:
                    return new Transitionals.Transitions.RotateWipeTransition();

                case TransitionTypes.Star:
                    return new Transitionals.Transitions.StarTransition();

                case TransitionTypes.Translate:
                    return new Transitionals.Transitions.TranslateTransition();
                
                case TransitionTypes.VerticalBlinds:
                    return new Transitionals.Transitions.VerticalBlindsTransition();
                
                case TransitionTypes.VerticalWipe:
                    return new Transitionals.Transitions.VerticalWipeTransition();

                // The only path that returns null.
                case TransitionTypes.None:
                    return null;
            }

            // Reached only by values that have no case above.
            return new Transitionals.Transitions.FadeTransition();
        }

        /// <summary>
        /// Returns true for eleven types: Diamonds, Door, Dots, Explosion, Fade, Flip, Page, Roll,
        /// Rotate, RotateWipe and Translate. Every other listed type, None, and any value without a
        /// case return false.
        /// </summary>
        public static bool HasDuration(TransitionTypes transitionType)
        {
            // The flag starts false, so the false cases and the default only restate the starting
            // value; a new type needs an explicit true case to report a duration.
            var has = false;
            switch (transitionType)
            {
                case TransitionTypes.Checkerboard:
                    has = false;
                    break;

                case TransitionTypes.DiagonalWipe:
                    has = false;
                    break;

                case TransitionTypes.Diamonds:
                    has = true;
                    break;

                case TransitionTypes.Door:
                    has = true;
                    break;

                case TransitionTypes.Dots:
                    has = true;
                    break;

                case TransitionTypes.DoubleRotateWipe:
                    has = false;
                    break;

                case TransitionTypes.Explosion:
                    has = true;
                    break;

                case TransitionTypes.Fade:
                    has = true;
                    break;

                case TransitionTypes.FadeAndBlur:
                    has = false;
                    break;

                case TransitionTypes.FadeAndGrow:
                    has = false;
                    break;

                case TransitionTypes.Flip:
                    has = true;
                    break;

                case TransitionTypes.HorizontalBlinds:
                    has = false;
                    break;

                case TransitionTypes.HorizontalWipe:
                    has = false;
                    break;

                case TransitionTypes.Melt:
                    has = false;
                    break;

                case TransitionTypes.Page:
                    has = true;
                    break;

                case TransitionTypes.Roll:
                    has = true;
                    break;

                case TransitionTypes.Rotate:
                    has = true;
                    break;

                case TransitionTypes.RotateWipe:
                    has = true;
                    break;

                case TransitionTypes.Star:
                    has = false;
                    break;

                case TransitionTypes.Translate:
                    has = true;
                    break;

                case TransitionTypes.VerticalBlinds:
                    has = false;
                    break;

                case TransitionTypes.VerticalWipe:
                    has = false;
                    break;

                case TransitionTypes.None:
                    has = false;
                    break;
                // Unlike GetTransitionObj, this does not treat an unknown value as Fade: Fade
                // reports true here, while an unknown value reports false.
                default:
                    has = false;
                    break;
            }
            return has;
        }
    }
}
