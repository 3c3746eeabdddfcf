using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace LanleTia.Library.UI
{
    /// <summary>
    /// Fades an element from its opacity to zero over the given time and then reports Completed;
    /// the end value holds until the caller removes the animation.
    /// </summary>
    public class FadeOutEffect
    {
        private double m_durationSeconds;

        public event EventHandler Completed;

        public FadeOutEffect(double durationSeconds)
        {
            m_durationSeconds = durationSeconds;
        }

        public void Start(UIElement element)
        {
            if (element == null)
            {
                return;
            }

            DoubleAnimation animation = new DoubleAnimation(element.Opacity, 0.0, new Duration(TimeSpan.FromSeconds(m_durationSeconds)));
            animation.Completed += delegate(object sender, EventArgs e)
            {
                if (Completed != null)
                {
                    Completed(this, EventArgs.Empty);
                }
            };
            element.BeginAnimation(UIElement.OpacityProperty, animation);
        }
    }
}
