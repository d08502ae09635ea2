/*
 * Provides page transition effects: a page being navigated to fades from transparent to fully
 * opaque, while a page being left becomes transparent at once.
 */
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ElviRix.Silverlight.Utility
{
    static class PageNavigationEffect
    {
        internal static void BeginNavigatedToEffect(PhoneApplicationPage page)
        {
            // Builds a new storyboard on each call. Opacity animates from 0 at 0 ms to 1 at 500
            // ms, and the quartic ease-out makes most of the change happen early in that half
            // second.
            DoubleAnimationUsingKeyFrames doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();

            EasingDoubleKeyFrame easingDoubleKeyFrame0 = new EasingDoubleKeyFrame();
            easingDoubleKeyFrame0.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0));
            easingDoubleKeyFrame0.Value = 0;
            EasingDoubleKeyFrame easingDoubleKeyFrame1 = new EasingDoubleKeyFrame();
            easingDoubleKeyFrame1.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(500));
            easingDoubleKeyFrame1.Value = 1;
            QuarticEase quarticEase = new QuarticEase();
            quarticEase.EasingMode = EasingMode.EaseOut;
            easingDoubleKeyFrame1.EasingFunction = quarticEase;
            doubleAnimationUsingKeyFrames.KeyFrames.Add(easingDoubleKeyFrame0);
            doubleAnimationUsingKeyFrames.KeyFrames.Add(easingDoubleKeyFrame1);
            Storyboard.SetTarget(doubleAnimationUsingKeyFrames, page);
            Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath("Opacity"));

            Storyboard sb = new Storyboard();
            sb.Children.Add(doubleAnimationUsingKeyFrames);
            sb.Begin();
        }

        internal static void BeginNavigatedFromEffect(PhoneApplicationPage page)
        {
            // No animation runs here; the page keeps zero opacity until something sets it again,
            // such as BeginNavigatedToEffect, which starts its fade from 0.
            page.Opacity = 0;
        }


    }
}
