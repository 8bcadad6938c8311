/*
 * Registers an Android effect that sets the attached native control's padding, in pixels, to 16
 * left and right and 4 top and bottom.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("EnsembleXamarin")]
[assembly: ExportEffect(typeof(NoPaddingEffect), nameof(NoPaddingEffect))]

public class NoPaddingEffect : PlatformEffect
{

    protected override void OnAttached()
    {
        try
        {
            // Failures are only logged.
            Control.SetPadding(16, 4, 16, 4);
        }
        catch (Exception ex)
        {
            System.Console.WriteLine("Cannot set property on attached control. Error: {0}", ex.Message);
        }
    }

    protected override void OnDetached()
    {

    }
}
