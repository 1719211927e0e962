/*
 * Pairs each TransitionTypes value with a display name taken from the project's resources and
 * converts between the two. GetTransitionType maps a name back to its type by testing equality
 * against each name in turn. GetAllNames gathers every public field's value through reflection.
 * The names are static readonly, so they are read once when the class is initialized and do not
 * follow later resource changes.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvanex.Products.Fdse.Properties;
using System.Reflection;

namespace Ralvanex.Products.Fdse.Transition
{
	/// <summary>
	/// None is a real choice here, but an unrecognised name is mapped to Fade rather than None by
	/// GetTransitionType.
	/// </summary>
	public enum TransitionTypes
	{
		Checkerboard,
		DiagonalWipe,
		Diamonds,
		Door,
		Dots,
		DoubleRotateWipe,
		Explosion,
		FadeAndBlur,
		FadeAndGrow,
		Fade,
		Flip,
		HorizontalBlinds,
		HorizontalWipe,
		Melt,
		Page,
		Roll,
		Rotate,
		RotateWipe,
		Star,
		Translate,
		VerticalBlinds,
		VerticalWipe,
		None
	}
	/// <summary>
	/// Every public field here is a name string; GetAllNames reflects over all public fields, so
	/// any other public field added to this class would also appear in its result.
	/// </summary>
	public class TransitionNames
	{
		public static readonly string Checkerboard = Resources.TransitionName_Checkerboard;
		public static readonly string DiagonalWipe = Resources.TransitionName_DiagonalWipe;
		public static readonly string Diamonds = Resources.TransitionName_Diamonds;
		public static readonly string Door = Resources.TransitionName_Door;
		public static readonly string Dots = Resources.TransitionName_Dots;
		public static readonly string DoubleRotateWipe = Resources.TransitionName_DoubleRotateWipe;
		public static readonly string Explosion = Resources.TransitionName_Explosion;
		public static readonly string FadeAndBlur = Resources.TransitionName_FadeAndBlur;
		public static readonly string FadeAndGrow = Resources.TransitionName_FadeAndGrow;
		public static readonly string Fade = Resources.TransitionName_Fade;
		public static readonly string Flip = Resources.TransitionName_Flip;
		public static readonly string HorizontalBlinds = Resources.TransitionName_HorizontalBlinds;
		public static readonly string HorizontalWipe = Resources.TransitionName_HorizontalWipe;
		public static readonly string Melt = Resources.TransitionName_Melt;
		public static readonly string Page = Resources.TransitionName_Page;
		public static readonly string Roll = Resources.TransitionName_Roll;
		public static readonly string Rotate = Resources.TransitionName_Rotate;
		public static readonly string RotateWipe = Resources.TransitionName_RotateWipe;
		public static readonly string Star = Resources.TransitionName_Star;
		public static readonly string Translate = Resources.TransitionName_Translate;
		public static readonly string VerticalBlinds = Resources.TransitionName_VerticalBlinds;
		public static readonly string VerticalWipe = Resources.TransitionName_VerticalWipe;

		/// <summary>
		/// None's name is listed by GetAllNames like the transition names, so a caller offering the
		/// list also offers None.
		/// </summary>
		public static readonly string None = Resources.TransitionName_None;

		/// <summary>
		/// The == tests are ordinal and case-sensitive, and the first equal name wins, so two equal
		/// resource strings would always resolve to the earlier type. A null name, or a name that
		/// differs only in case, falls through to Fade.
		/// </summary>
		public static TransitionTypes GetTransitionType(string transitionName)
		{
			TransitionTypes ret;
			if(transitionName == TransitionNames.Checkerboard)
			{
				ret = TransitionTypes.Checkerboard;
			}
			else if(transitionName == TransitionNames.DiagonalWipe)
			{
				ret = TransitionTypes.DiagonalWipe;
			}
			else if(transitionName == TransitionNames.Diamonds)
			{
				ret = TransitionTypes.Diamonds;
			}
			else if(transitionName == TransitionNames.Door)
			{
				ret = TransitionTypes.Door;
			}
			else if(transitionName == TransitionNames.Dots)
			{
				ret = TransitionTypes.Dots;
			}
			else if(transitionName == TransitionNames.DoubleRotateWipe)
			{
				ret = TransitionTypes.DoubleRotateWipe;
			}
			else if(transitionName == TransitionNames.Explosion)
			{
				ret = TransitionTypes.Explosion;
			}
			else if(transitionName == TransitionNames.FadeAndBlur)
			{
				ret = TransitionTypes.FadeAndBlur;
			}
			else if(transitionName == TransitionNames.FadeAndGrow)
			{
				ret = TransitionTypes.FadeAndGrow;
			}
			else if(transitionName == TransitionNames.Fade)
			{
				ret = TransitionTypes.Fade;
			}
			else if(transitionName == TransitionNames.Flip)
			{
				ret = TransitionTypes.Flip;
			}
			else if(transitionName == TransitionNames.HorizontalBlinds)
			{
				ret = TransitionTypes.HorizontalBlinds;
			}
			else if(transitionName == TransitionNames.HorizontalWipe)
			{
				ret = TransitionTypes.HorizontalWipe;
			}
			else if(transitionName == TransitionNames.Melt)
			{
				ret = TransitionTypes.Melt;
			}
			else if(transitionName == TransitionNames.Page)
			{
				ret = TransitionTypes.Page;
			}
			else if(transitionName == TransitionNames.Roll)
			{
				ret = TransitionTypes.Roll;
			}
			else if(transitionName == TransitionNames.Rotate)
			{
				ret = TransitionTypes.Rotate;
			}
			else if(transitionName == TransitionNames.RotateWipe)
			{
				ret = TransitionTypes.RotateWipe;
			}
			else if(transitionName == TransitionNames.Star)
			{
				ret = TransitionTypes.Star;
			}
			else if(transitionName == TransitionNames.Translate)
			{
				ret = TransitionTypes.Translate;
			}
			else if(transitionName == TransitionNames.VerticalBlinds)
			{
				ret = TransitionTypes.VerticalBlinds;
			}
			else if(transitionName == TransitionNames.VerticalWipe)
			{
				ret = TransitionTypes.VerticalWipe;
			}
			else if(transitionName == TransitionNames.None)
			{
				ret = TransitionTypes.None;
			}
			else
			{
				// Unknown names default to Fade instead of signalling an error.
				ret = TransitionTypes.Fade;
			}
			return ret;
		}
		/// <summary>
		/// Type.GetFields() with no flags returns public fields, here the 22 transition names plus
		/// None, for 23 strings. Reflection does not guarantee field order, so the result should
		/// not be assumed to follow the enum's order.
		/// </summary>
		public static string[] GetAllNames()
		{
			var list = new System.Collections.Generic.List<string>();
			// An instance is passed to GetValue, but reading a static field ignores it.
			var cls = new TransitionNames();
			var type = typeof(TransitionNames);
			var fields = type.GetFields();
			foreach (var f in fields)
			{
				list.Add(f.GetValue(cls).ToString());
			}
			return list.ToArray();
		}
	}
}
