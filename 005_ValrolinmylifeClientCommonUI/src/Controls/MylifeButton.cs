/*
 * Adds a Rotate switch to the button: setting it true starts an endless spin, and setting it false
 * stops it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Valrolin.mylife.Client.CommonUI.Controls
{
    /// <summary>
    /// The program's button. While Rotate is set, the button turns round its centre, as a sign that
    /// the work it started still runs.
    /// </summary>
    public class MylifeButton : Button
    {
        #region Dependency Properties

        public static readonly DependencyProperty RotateProperty =
            DependencyProperty.Register("Rotate", typeof(bool), typeof(MylifeButton), new PropertyMetadata(false, OnRotateChanged));

        public bool Rotate
        {
            get { return (bool)GetValue(RotateProperty); }
            set { SetValue(RotateProperty, value); }
        }

        #endregion

        #region Private Methods

        private static void OnRotateChanged(DependencyObject poOwner, DependencyPropertyChangedEventArgs poArgs)
        {
            var loButton = (MylifeButton)poOwner;
            // A fresh transform replaces the old one on every change, which drops the running
            // animation. When Rotate turns false, the new transform stays at angle 0, so the
            // button comes to rest upright.
            var loRotation = new RotateTransform();
            // Origin 0.5, 0.5 is the centre in relative coordinates, so the button turns in place.
            loButton.RenderTransformOrigin = new Point(0.5, 0.5);
            loButton.RenderTransform = loRotation;
            if ((bool)poArgs.NewValue)
            {
                // Goes from 0 to 360 degrees in one second and repeats forever, which makes one
                // full turn per second.
                loRotation.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever });
            }
        }

        #endregion
    }
}
