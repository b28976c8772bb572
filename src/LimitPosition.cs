using UnityEngine;

/// <summary>
/// Limits drag positions for sprite with its texture mapped not 1 to 1 - not tiled.
/// </summary>
public class LimitPosition : MonoBehaviour
{
    /// <summary>
    /// Sprite which position is limiting.
    /// </summary>
    [SerializeField]
    private CustomSprite textureDragSprite;

    /// <summary>
    /// Called right after all Update() functions are called.
    /// Checks if image is tiled or not and corrects it position.
    /// </summary>
    private void LateUpdate()
    {
        // A horizontal texture scale of exactly 1 means the texture is not repeated. Any other
        // value is handled as tiled. The scale is read from the shared material.
        if (textureDragSprite.renderer.sharedMaterial.mainTextureScale.x == 1)
        {
            CorrectNotTiledLimits();
        }
        else
        {
            CorrectTiledLimits();
        }
    }

    /// <summary>
    /// Corrects clamp for characters sprite, which is always not tiled.
    /// </summary>
    private void CorrectNotTiledLimits()
    {
        float screenWidth = MainCamera.Instance.ScreenRect.width;
        float screenHeight = MainCamera.Instance.ScreenRect.height;

        Vector3 position = this.textureDragSprite.transform.localPosition;

        // Clamps the pivot to half the screen each way. For a 640 wide screen, x stays within -320
        // to 320. Each check reads the original position, and the clamped values collect in
        // position.
        if (this.textureDragSprite.transform.localPosition.x > screenWidth / 2)
        {
            position.x = screenWidth / 2;
        }

        if (this.textureDragSprite.transform.localPosition.x < -screenWidth / 2)
        {
            position.x = -screenWidth / 2;
        }

        if (this.textureDragSprite.transform.localPosition.y > screenHeight / 2)
        {
            position.y = screenHeight / 2;
        }

        if (this.textureDragSprite.transform.localPosition.y < -screenHeight / 2)
        {
            position.y = -screenHeight / 2;
        }

        // The transform is written only when a limit was hit, not every frame.
        if (position != this.textureDragSprite.transform.localPosition)
        {
            this.textureDragSprite.transform.localPosition = position;
        }
    }

    /// <summary>
    /// Corrects clamp for tiled image.
    /// </summary>
    private void CorrectTiledLimits()
    {
        // Tiled images are not clamped. Moving past one sprite size in either direction snaps that
        // axis back to 0. For example, with Size.x 512, x = 513 becomes 0.
        if (this.textureDragSprite.transform.localPosition.x > this.textureDragSprite.Size.x ||
            this.textureDragSprite.transform.localPosition.x < -this.textureDragSprite.Size.x)
        {
            Vector3 position = this.textureDragSprite.transform.localPosition;
            position.x = 0;
            this.textureDragSprite.transform.localPosition = position;
        }

        if (this.textureDragSprite.transform.localPosition.y > this.textureDragSprite.Size.y ||
            this.textureDragSprite.transform.localPosition.y < -this.textureDragSprite.Size.y)
        {
            Vector3 position = this.textureDragSprite.transform.localPosition;
            position.y = 0;
            this.textureDragSprite.transform.localPosition = position;
        }
    }
}
