/*
 * Checks that GrayscaleImage gives each Image its own copy of a shared material and writes its
 * amount into that copy's _GrayscaleAmount. The shared original is never changed. Each check runs
 * one frame first so the component can apply its settings.
 */
using SoltaVex.Shaders;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GrayscaleImageTests
{
    private static GrayscaleImage AddGrayscaleImage(Material shared, float amount)
    {
        GameObject picture = new GameObject("Picture");
        picture.AddComponent<Image>();
        GrayscaleImage grayscale = picture.AddComponent<GrayscaleImage>();
        grayscale.grayscaleImageMaterial = shared;
        grayscale.amount = amount;
        return grayscale;
    }

    [Fact]
    public void EachImageGraysItsOwnCopyOfTheMaterial()
    {
        Material shared = new Material("Grayscale");
        GrayscaleImage first = AddGrayscaleImage(shared, 0.3f);
        // The material copy and its amount are only expected after a frame has run.
        Host.RunFrames(1);

        Material copy = first.GetComponent<CanvasRenderer>().GetMaterial(0);
        Assert.NotSame(shared, copy);
        Assert.Equal(0.3f, copy.GetFloat("_GrayscaleAmount"));
        // The Image itself reports the same copy as its material.
        Assert.Same(copy, first.GetComponent<Image>().material);

        // Changing amount updates the existing copy in place on the next frame.
        first.amount = 0.8f;
        Host.RunFrames(1);
        Assert.Equal(0.8f, copy.GetFloat("_GrayscaleAmount"));

        GrayscaleImage second = AddGrayscaleImage(shared, 0.1f);
        Host.RunFrames(1);
        Material secondCopy = second.GetComponent<CanvasRenderer>().GetMaterial(0);
        Assert.NotSame(copy, secondCopy);
        Assert.Equal(0.1f, secondCopy.GetFloat("_GrayscaleAmount"));
        Assert.Equal(0.8f, copy.GetFloat("_GrayscaleAmount"));
        // The shared material still reads 0, so none of the writes reached it.
        Assert.Equal(0f, shared.GetFloat("_GrayscaleAmount"));
    }
}
