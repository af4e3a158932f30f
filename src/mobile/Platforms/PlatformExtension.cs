/*
 * Extension that returns a view's existing compatibility renderer, or creates one with the current
 * activity as context and attaches it so that later calls reuse it.
 */
using Microsoft.Maui.Controls.Compatibility.Platform.Android;

namespace com.albedex.velmevex.mobile.Platforms;

static class PlatformExtension
{
    public static IVisualElementRenderer GetOrCreateRenderer(this VisualElement bindable)
    {
        var renderer = Platform.GetRenderer(bindable);

        if (renderer == null)
        {
            renderer = Platform.CreateRendererWithContext(bindable, Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);
            Platform.SetRenderer(bindable, renderer);
        }
        return renderer;
    }
}
