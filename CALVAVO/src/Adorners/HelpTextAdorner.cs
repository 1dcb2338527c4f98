/*
 * Shows a HelpText control, bound to a TextVM, beside any element that carries the attached
 * HelpText property. If the attached PageElement is set, the help is placed so it stays inside
 * that element. Each change removes every HelpTextAdorner on the element and adds a fresh one when
 * the new value is non-null. If the element has no adorner layer yet, this waits until
 * IsVisibleChanged finds one. The placement is recomputed in GetDesiredTransform through
 * RelativeLocation. RelativeLocation tries eight offsets around the element's origin and accepts
 * the first whose four corners all lie inside the page.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using CALVAVO.ViewModel.Text;
using CALVAVO.Language;

namespace CALVAVO.Adorners
{
	internal class HelpTextAdorner : Adorner
	{
		private readonly HelpText _help;
		private readonly TextVM _label;

		/// <summary>
		/// This names the element whose bounds constrain placement. It is only used when the
		/// adorned element is a descendant of it, otherwise the default above-centre position
		/// applies.
		/// </summary>
		public static readonly DependencyProperty PageElementProperty = DependencyProperty.RegisterAttached(
			"PageElement", typeof(FrameworkElement), typeof(HelpTextAdorner), new UIPropertyMetadata(null));
		
		public static FrameworkElement GetPageElement(UIElement target)
		{
			return (FrameworkElement)target.GetValue(PageElementProperty);
		}

		public static void SetPageElement(UIElement target, FrameworkElement value)
		{
			target.SetValue(PageElementProperty, value);
		}

		public static readonly DependencyProperty HelpTextProperty =
								DependencyProperty.RegisterAttached(
									"HelpText", typeof(TextVM), typeof(HelpTextAdorner),
									new UIPropertyMetadata((object)null, HelpTextChanged));

		private static void HelpTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var element = (FrameworkElement)d;
			var newValue = (TextVM)e.NewValue;
			var layer = AdornerLayer.GetAdornerLayer(element);
			if (layer != null)
			{
				// element was already loaded, set value
				SetValueOnAdorner(element, layer, newValue);
			}
			else
			{
				// wait for the element to be loaded
				element.IsVisibleChanged += element_IsVisibleChanged;
			}
		}

		private static void element_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var element = (FrameworkElement)sender;
			var layer = AdornerLayer.GetAdornerLayer(element);
			if (layer != null)
			{
				var helpText = GetHelpText(element);
				SetValueOnAdorner(element, layer, helpText);
				// The handler is detached only once a layer exists. Until then each visibility
				// change retries with the current HelpText value.
				element.IsVisibleChanged -= element_IsVisibleChanged;
			}
		}

		private static void SetValueOnAdorner(FrameworkElement element, AdornerLayer layer, TextVM labelVM)
		{
			// Remove any existing adorners so we don't have multiple adorners visible at once
			var existing = layer.GetAdorners(element);
			if (existing != null)
				foreach (var toRemove in existing.OfType<HelpTextAdorner>().ToArray())
				{
					layer.Remove(toRemove);
				}

			// If adorner is not set to null then attach it
			if (labelVM != null)
			{
				var adorner = new HelpTextAdorner(element, labelVM);
                // The adorner takes the layer's Language, while the help control inside it takes
                // the adorned element's Language.
                adorner.Language = layer.Language;
				layer.Add(adorner);
			}
		}

		public static TextVM GetHelpText(UIElement target)
		{
			return (TextVM)target.GetValue(HelpTextProperty);
		}

		public static void SetHelpText(UIElement target, TextVM value)
		{
			target.SetValue(HelpTextProperty, value);
		}

		public HelpTextAdorner(FrameworkElement adornedElement, TextVM label)
			: base(adornedElement)
		{
			_label = label;
			_help = new HelpText();
			_help.DataContext = _label;
            _help.Language = adornedElement.Language;
            AddVisualChild(_help);

            // Handle help text specific texts like manual info
            if (label is KeyTextVM keyTextVM && (keyTextVM.TextKey == TextKey.HELP_TEXT_CALCULATION_BASKETRISKPOINTS ||
                                                 keyTextVM.TextKey == TextKey.HELP_TEXT_CALCULATION_DROP_DOWN))
            {
                // For those two keys only, ShowManualInfo is set to false. Other labels leave it
                // untouched.
                _help.ShowManualInfo = false;
            }
        }

		public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
		{
			var result = new GeneralTransformGroup();
			result.Children.Add(base.GetDesiredTransform(transform));
			var p = RelativeLocation();
			// The offset is appended after the base transform, so the help control is shifted by
			// the point RelativeLocation picks.
			result.Children.Add(new TranslateTransform(p.X, p.Y));
			return result;
		}

		protected override Size MeasureOverride(Size constraint)
		{
			_help.Measure(constraint);
			return _help.DesiredSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			_help.Arrange(new Rect(finalSize));
			return finalSize;
		}

		protected override Visual GetVisualChild(int index)
		{
			return _help;
		}

		protected override int VisualChildrenCount { get { return 1; } }

		private Point RelativeLocation()
		{
			var page = GetPageElement(AdornedElement);
			// Before the help control has been arranged, its actual size is zero. The default
			// position then becomes (0, -5).
			var helpSize = new Size(_help.ActualWidth, _help.ActualHeight);
			// This centres the help horizontally on the element's left edge and places it 5 pixels
			// above the element's top. For example, a 100×40 help gives (-50, -45).
			var defaultValue = new Point(-(helpSize.Width / 2.0), -(helpSize.Height + 5.0));
			if (page == null || !AdornedElement.IsDescendantOf(page))
			{
				return defaultValue;
			}

			var pageSize = new Size(page.ActualWidth, page.ActualHeight);

			var yOffsets = new List<double> { -(helpSize.Height + 5), 0, 15 }; // Try top, middle or bottom
			var xOffsets = new List<double> { -(helpSize.Width + 15), 0, 15 };
			// Offsets are measured from the element's top-left corner. With a 100×40 help the
			// candidates, in order, are (-115,-45), (0,-45), (15,-45), (-115,0), (15,0),
			// (-115,15), (0,15), (15,15). (0,0) is excluded.
			foreach (var p in yOffsets.SelectMany(y => xOffsets.Select(x => new Point(x, y)))
									  .Where(p => p.X != 0 || p.Y != 0).ToArray())
			{
				if (ElementInBounds(pageSize, AdornedElement.TranslatePoint(p, page), helpSize))
					return p;
			}

			return defaultValue;
		}

		// Find out if the entire element is in bounds.
		private bool ElementInBounds(Size pageSize, Point location, Size elementSize)
		{
			// All four corners must be inside. For example, on an 800×600 page a 100-wide box at
			// x=790 fails because its right corners sit at x=890.
			return PointInBounds(pageSize, location)
				&& PointInBounds(pageSize, location, elementSize.Width, 0)
				&& PointInBounds(pageSize, location, elementSize.Width, elementSize.Height)
				&& PointInBounds(pageSize, location, 0, elementSize.Height);
		}

		private bool PointInBounds(Size pageSize, Point location, double xOffset, double yOffset)
		{
			return PointInBounds(pageSize, new Point(location.X + xOffset, location.Y + yOffset));
		}

		private bool PointInBounds(Size pageSize, Point location)
		{
			// The bounds are inclusive, so a corner lying exactly on the page edge still counts as
			// inside.
			return location.X >= 0
				&& location.Y >= 0
				&& location.X <= pageSize.Width
				&& location.Y <= pageSize.Height;
		}
	}
}
