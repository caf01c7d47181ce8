/*
 * ReactiveUI binding converters from bool to Visibility; each subclass fixes what true and false
 * map to.
 */
using System;
using System.Windows;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Converters
{
	public abstract class BoolToVisibilityConverter : IBindingTypeConverter
	{
		private readonly Visibility _whenTrue;
		private readonly Visibility _whenFalse;

		protected BoolToVisibilityConverter(Visibility whenTrue, Visibility whenFalse)
		{
			_whenTrue = whenTrue;
			_whenFalse = whenFalse;
		}

		public int GetAffinityForObjects(Type fromType, Type toType)
		{
			// Claims bool-to-Visibility bindings with affinity 100 and declines every other pair
			// with 0.
			return fromType == typeof(bool) && toType == typeof(Visibility) ? 100 : 0;
		}

		public bool TryConvert(object from, Type toType, object conversionHint, out object result)
		{
			// Any value other than true, including null or a non-bool, gets the false mapping, but
			// only a bool reports success.
			result = from is true ? _whenTrue : _whenFalse;
			return from is bool;
		}
	}

	public class TrueToVisibleConverter : BoolToVisibilityConverter
	{
		public TrueToVisibleConverter() : base(Visibility.Visible, Visibility.Collapsed)
		{
		}
	}

	public class TrueToHiddenConverter : BoolToVisibilityConverter
	{
		/// <summary>
		/// True hides the element and keeps its layout space; false shows it.
		/// </summary>
		public TrueToHiddenConverter() : base(Visibility.Hidden, Visibility.Visible)
		{
		}
	}
}
