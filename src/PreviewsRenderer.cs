/*
 * Builds preview images by compositing textures on the GPU and reading the result back to save it.
 * For each clothes model, the silhouette is drawn first with the background-blend material, then
 * each layer is drawn over it with the sprite material. All of this goes into a temporary render
 * texture, which is copied to a Texture2D and saved. ApplyTexture sizes every layer against the
 * silhouette field, so GenerateThumbnailImage must set that field before blending.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections.ObjectModel;
using Fashion;
using Object = UnityEngine.Object;

[System.Obsolete("used to build bundle")]
public class PreviewsRenderer : MonoBehaviour
{
	[SerializeField] private Shader _coloredSpriteShader;
	[SerializeField] private Shader _coloredSpriteBGBlendShader;

	private Material bgBlendMaterial;
	private Material spriteMaterial;

	private Texture2D silhoutteTexture;

	/// <summary>
	/// Both materials are reused by every blend call, so Awake must run before any thumbnail is
	/// built.
	/// </summary>
	private void Awake()
	{
		bgBlendMaterial = new Material(_coloredSpriteBGBlendShader);
		spriteMaterial = new Material(_coloredSpriteShader);
	}

	private void OnDestroy()
	{
		Destroy(bgBlendMaterial);
		Destroy(spriteMaterial);
	}

	/// <summary>
	/// The sequence must hold at least one texture, since First throws when it is empty.
	/// </summary>
	private Texture2D BlendTextures(IEnumerable<TextureToBlend> textures, int finalTextureWidth, int finalTextureHeight, Color bgColor)
	{
		var finalTexture = TextureFactory.CreateRender(finalTextureWidth, finalTextureHeight);
		// Blit and ReadPixels both act on the active render texture, so it stays active until
		// GetFinalTexture has copied the pixels.
		RenderTexture.active = finalTexture;

		GL.Clear(false, true, bgColor);

		var firstTexture = textures.First();
		ApplyTexture(firstTexture.BlendingTexture, Color.white, bgBlendMaterial, finalTextureWidth, finalTextureHeight);
		foreach (var textureToBlend in textures.Skip(1))
		{
		    ApplyTexture(textureToBlend.BlendingTexture, Color.white, spriteMaterial, finalTextureWidth, finalTextureHeight);
		}

		var tex = GetFinalTexture(finalTexture);

		RenderTexture.active = null;
		DestroyImmediate(finalTexture);

		return tex;
	}

	private void ApplyTexture(Texture texture, Color color, Material material, int targetWidth, int targetHeight)
	{
		material.mainTexture = texture;
		material.SetColor("_Color", color);

		// Scales the layer's UVs against the silhouette and centres them; a 400-wide silhouette
		// over an 800-wide layer gives scale 0.5 and offset 0.25, so only the middle half of the
		// layer is sampled.
		Vector2 scale = new Vector2((float) silhoutteTexture.width / (float) texture.width, (float) silhoutteTexture.height / (float) texture.height);
		Vector2 offset = (Vector2.one - scale)/2 ;
		material.mainTextureScale = scale;
		material.mainTextureOffset = offset;

		

		Graphics.Blit(null, material);
	}



	public IEnumerator Run()
	{
		return RebuildClothesModelsThumbnails();
	}

	private IEnumerator RebuildClothesModelsThumbnails()
	{
		ReadOnlyCollection<ClothesModel> clothes = AppModel.Instance.ClothesModelManager.GetClothesModels(false);
		int count = 0;
		foreach (var cloth in clothes)
		{
			count++;

			GenerateThumbnailImage(cloth);

			// Yields after every 20th model to spread the work across frames; 45 models yield
			// twice.
			if (count%20 == 0)
			{
				yield return null;
			}

		}
	}

	internal void GenerateThumbnailImage(ClothesModel model)
	{
		// These bounds are passed to GetSizeInBounds with the silhouette's size to get the output
		// size.
		Vector2 targetSize = new Vector2(380, 610);
		var texturesToBlend = new List<TextureToBlend>();

		silhoutteTexture = model.ModelType.SilhouetteImage.GetTexture();
		texturesToBlend.Add(new TextureToBlend(silhoutteTexture, Color.black));

		Vector2 finalTextureSize = TextureTools.GetSizeInBounds(new Vector2(silhoutteTexture.width, silhoutteTexture.height), targetSize, false);

		model.layers.ForEach(layer => texturesToBlend.Add(new TextureToBlend(layer.GetTexture(), Color.white)));

		Texture2D tex = BlendTextures(texturesToBlend, (int) finalTextureSize.x, (int)finalTextureSize.y, Color.clear);

		model.ThumbnailImage.SetTextureAndSaveToFileSystem(tex);

		
		// The cached textures of the thumbnail and its layers are released once the image is
		// saved.
		model.ThumbnailImage.DestroyCachedTexture(false);

		model.layers.ForEach(layer => layer.DestroyCachedTexture(false));
	}

	private Texture2D GetFinalTexture(RenderTexture rt)
	{
		// Reads from the active render texture, so the caller must keep rt active during this
		// call.
		Texture2D result = TextureFactory.Create(rt.width, rt.height, TextureFormat.ARGB32);
		result.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
		return result;
	}

	public void GenerateDecorationsPreviews()
	{
		var descorations = AppModel.Instance.DecorationsManager.AllDecorations;

		// One material is created for the whole loop and destroyed after it.
		var material = new Material(_coloredSpriteBGBlendShader);

		foreach (var decoration in descorations)
		{
			var texture = decoration.Image.GetTexture();
			var size = TextureTools.GetSizeInBounds(texture.GetSize(), GlobalVars.ListPreviewSize, false);
			var renderTexture = TextureFactory.CreateRender((int)size.x, (int)size.y);

			RenderTexture.active = renderTexture;

			GL.Clear(clearDepth: false, clearColor: true, backgroundColor: Color.clear);

			material.color = decoration.ColorDecoration;

			// Draws the decoration image over the whole render texture, tinted by the decoration's
			// colour through the material.
			Graphics.Blit(texture, material);

			var previewTexture = TextureFactory.Create((int)size.x, (int)size.y, TextureFormat.ARGB32);
			previewTexture.ReadPixels(new Rect(0, 0, (int)size.x, (int)size.y), 0, 0);
			RenderTexture.active = null;

            // The image is saved under its own name, then the render texture, the copy and the
            // source texture are destroyed.
            DiskTools.SaveTextureToFile(previewTexture, decoration.Image.ImageName);

			DestroyImmediate(renderTexture);
			DestroyImmediate(previewTexture);
			DestroyImmediate(texture);
		}
		DestroyImmediate(material);
	}
}
