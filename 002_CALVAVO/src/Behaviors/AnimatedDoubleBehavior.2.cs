using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;

namespace CALVAVO.Behaviors
{
    /// <summary>
    /// Trigger action that animates the property named by PropertyPath on the associated element to
    /// AnimatedValue over Duration.
    /// </summary>
    public class AnimatedDoubleBehavior : TriggerAction<UIElement>
    {
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(Duration), typeof(AnimatedDoubleBehavior));

        public static readonly DependencyProperty AnimatedValueProperty =
            DependencyProperty.Register("AnimatedValue", typeof(double), typeof(AnimatedDoubleBehavior));


        public static readonly DependencyProperty PropertyPathProperty =
            DependencyProperty.Register("PropertyPath", typeof(string), typeof(AnimatedDoubleBehavior));

        public Duration Duration
        {
            get { return (Duration)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public double AnimatedValue
        {
            get { return (double)GetValue(AnimatedValueProperty); }
            set { SetValue(AnimatedValueProperty, value); }
        }

        public string PropertyPath
        {
            get { return (string)GetValue(PropertyPathProperty); }
            set { SetValue(PropertyPathProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            var storyboard = new Storyboard
            {
                Children =
                    {
                        CreateDoubleAnimation(AssociatedObject, Duration, AnimatedValue, PropertyPath)
                    }
            };

            // The storyboard's default fill behaviour holds AnimatedValue after it finishes.
            storyboard.Begin();
        }

        private static DoubleAnimationUsingKeyFrames CreateDoubleAnimation(UIElement element, Duration duration, double animatedValue, string propertyPath)
        {
            DoubleAnimationUsingKeyFrames animation = new DoubleAnimationUsingKeyFrames();
            // There is a single linear key frame at the end of Duration, so each run starts from
            // the property's current value. Duration must hold a time span, because TimeSpan
            // throws for Automatic or Forever.
            animation.KeyFrames.Add(new LinearDoubleKeyFrame
            {
                KeyTime = duration.TimeSpan,
                Value = animatedValue,
            });
            Storyboard.SetTargetProperty(animation, new PropertyPath(propertyPath));
            Storyboard.SetTarget(animation, element);
            return animation;
        }
    }
}
