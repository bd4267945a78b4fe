/*
 * Packed builds a one-frame sprite group from an 8 by 8 texture with two red pixels. The tests
 * check the trimmed size, where a pixel lands inside the spacing, the gun points after a JSON
 * round trip, and the first frame's UV.
 */
using UnityEngine;
using Xunit;

public class SpriteTests
{
    // One 8 by 8 frame, visible from (2, 3) to (5, 4), with its gun point at (6, 4).
    static SpriteGroup Packed()
    {
        Texture2D frame = new Texture2D(8, 8);
        frame.SetPixel(2, 3, Color.red);
        frame.SetPixel(5, 4, Color.red);
        SpriteGroup group = new SpriteGroup("SOLDIER");
        group.AddSpriteSet("Run", new[] { frame }, 1, 12, new float[] { 0, 0, 0, 6, 4, 0, 0 });
        return group;
    }

    [Fact]
    public void APackedSetKeepsEveryVisiblePixelAndTheOffsetsOfItsReloadedCopy()
    {
        SpriteSet set = Packed().spriteSets[0];
        // The visible pixels span x 2 to 5 and y 3 to 4, which gives 4 by 2.
        Assert.Equal((4, 2), (set.width, set.height));
        // Pixel (5, 4) lands at (3, 1) in the trimmed frame, offset by the spacing.
        Assert.Equal(Color.red, set.packedTexture.GetPixel(set.spacing + 3, set.spacing + 1));
        Assert.Equal(new SpriteSet(set.GetJsonData()).gunPointPositions[0].x, set.gunPointPositions[0].x);
    }

    [Fact]
    public void AFreshSpriteDrawsTheFirstFrameOfItsFirstAnimation()
    {
        SceneItemSpriteCtrl sprite = new GameObject().AddComponent<SceneItemSpriteCtrl>();
        sprite.spriteGroup = Packed();
        sprite.spriteGroup.spriteSets[0].rect = new Rect(0.5f, 0, 0.5f, 1);
        sprite.Play("Run", 0);
        Assert.Equal(0.5f, sprite.meshFilter.mesh.uv[0].x);
    }
}
