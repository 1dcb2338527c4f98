/*
 * Trigger action that, when fired, animates a double-valued property of the element it is attached
 * to toward AnimatedValue over Duration. Invoke builds a storyboard with one child from the three
 * dependency properties and starts it. CreateDoubleAnimation supplies that child: a keyframe
 * animation tied to the attached element and to the property named by the path string.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;

namespace CALVAVO.Behaviors
{
    public class AnimatedDoubleBehavior : TriggerAction<UIElement>
    {
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register(nameof(Duration), typeof(Duration), typeof(AnimatedDoubleBehavior));

        public static readonly DependencyProperty AnimatedValueProperty =
            DependencyProperty.Register(nameof(AnimatedValue), typeof(double), typeof(AnimatedDoubleBehavior));

        public static readonly DependencyProperty PropertyPathProperty =
            DependencyProperty.Register(nameof(PropertyPath), typeof(string), typeof(AnimatedDoubleBehavior));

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
            // A new storyboard is built on every invocation, so each firing starts a fresh
            // animation from whatever value the property holds at that moment.
            var storyboard = new Storyboard
            {
                Children = { CreateDoubleAnimation(AssociatedObject, Duration, AnimatedValue, PropertyPath) }
            };
            storyboard.Begin();
        }

        private static DoubleAnimationUsingKeyFrames CreateDoubleAnimation(UIElement element, Duration duration, double animatedValue, string propertyPath)
        {
            // The single linear keyframe at Duration.TimeSpan starts from the property's current
            // value and reaches AnimatedValue at the end; for example, a 0.5 second duration with
            // value 0 moves Opacity from 1 to 0 evenly over half a second. Duration must hold a
            // time span, because Duration.TimeSpan throws for Automatic or Forever.
            var doubleAnimation = new DoubleAnimationUsingKeyFrames
            {
                KeyFrames = { new LinearDoubleKeyFrame { KeyTime = duration.TimeSpan, Value = animatedValue } }
            };

            // The path string is resolved against the element set on the next line, so it must
            // name a double property of that element or Begin cannot apply the animation.
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(propertyPath));
            Storyboard.SetTarget(doubleAnimation, element);

            return doubleAnimation;
        }
    }
}
