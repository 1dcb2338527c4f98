/*
 * Wraps a child view model and adds an optional font family, size and weight, each kept in a
 * property that is changed through Set. Translation ignores these fonts and goes straight to the
 * child.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace CALVAVO.ViewModel.Text
{
    public class StyledTextVM : TextVM
    {
        private ViewModelBase _childViewModel;

        public StyledTextVM(ViewModelBase childViewModel)
        {
            _childViewModel = childViewModel;
        }

        public ViewModelBase ChildViewModel
        {
            get
            {
                return _childViewModel;
            }
            set
            {
                Set(() => ChildViewModel, ref _childViewModel, value);
            }
        }

        private System.Windows.Media.FontFamily _fontFamily;
        public System.Windows.Media.FontFamily FontFamily
        {
            get { return _fontFamily; }
            set
            {
                Set(() => FontFamily, ref _fontFamily, value);
            }
        }

        private Double? _fontSize;
        public Double? FontSize
        {
            get { return _fontSize; }
            set
            {
                Set(() => FontSize, ref _fontSize, value);
            }
        }

        private FontWeight? _fontWeight;
        public FontWeight? FontWeight
        {
            get { return _fontWeight; }
            set
            {
                Set(() => FontWeight, ref _fontWeight, value);
            }
        }

        public override String Translate(CultureInfo culture)
        {
            // The child must be a TextVM: another ViewModelBase type throws InvalidCastException
            // here, and a null child throws NullReferenceException.
            return ((TextVM)_childViewModel).Translate(culture);
        }
    }
}
