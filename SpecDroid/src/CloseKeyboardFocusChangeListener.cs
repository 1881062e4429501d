/*
 * Hides the on-screen keyboard when a view loses focus, using the input method service obtained
 * from the context supplied at construction.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace SpecDroid
{
    public class CloseKeyboardFocusChangeListener : Object, View.IOnFocusChangeListener
    {
        private readonly Context _context;
        
        public CloseKeyboardFocusChangeListener(Context context)
        {
            _context = context;
        }
        public void OnFocusChange(View v, bool hasFocus)
        {
            // Gaining focus is ignored. Only losing focus hides the keyboard, targeting the window
            // of the view that lost focus.
            if(!hasFocus)
            {
                ((InputMethodManager)_context.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);
            }
        }
    }
}
