/*
 * Helpers for activity fields. BindView finds a view, stores it through the ref argument and runs
 * optional setup on it. DisposeObject runs optional cleanup, disposes the object and clears the
 * field.
 */
using System;
using Android.App;
using Android.Views;

namespace SpecDroid.Extensions
{
    public static class ActivityExtensions
    {
        public static void BindView<T>(
            this Activity activity,
            ref T resource,
            int resourceId,
            Action<T> setup = null
        )
            where T : View
        {
            resource = activity.FindViewById<T>(resourceId);
            setup?.Invoke(resource);
        }

        public static void DisposeObject<T>(
            this Activity activity,
            ref T resource,
            Action<T> cleanup = null
        )
            where T : class, IDisposable
        {
            if (resource == null)
            {
                return;
            }

            cleanup?.Invoke(resource);
            resource.Dispose();
            // Clearing the field makes a second call return early instead of disposing the object
            // twice.
            resource = null;
        }
    }
}
