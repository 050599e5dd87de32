/*
 * Plays a sprite-sheet animation by stepping targetMaterial's texture offset through frameCount
 * cells, holding each cell for frameTime seconds. It then sets the texture scale to zero for
 * frameDelay seconds and repeats. offsetRate is the size of one cell as a fraction of the sheet.
 */
using UnityEngine;
using System.Collections;

public class FrameAnimation : MonoBehaviour
{
	public int frameCount;
	
	public float frameTime = 0.1f;
	public float frameDelay = 2;
	int frameIndex = 0;
	int indicesInARow;
	
	public Material targetMaterial;
	public Vector2 offsetRate;
	
	void OnEnable()
	{
		// For example, offsetRate.x of 0.25 gives 4 cells per row.
		indicesInARow = (int)(1.0f / offsetRate.x);
		targetMaterial.mainTextureScale = offsetRate;
		StartCoroutine(PlayAnimation());
	}
	
	IEnumerator PlayAnimation()
	{
		while(true)
		{
			targetMaterial.mainTextureScale = offsetRate;
			while(frameIndex < frameCount)
			{
				// Cells run left to right, then row by row downwards from the top row, whose
				// offset is 1 minus one cell. With 4 per row and offsetRate (0.25, 0.25), frame 5
				// is column 1, row 1, so its offset is (0.25, 0.5).
				int x = (frameIndex % indicesInARow);
				int y = (frameIndex / indicesInARow);
				float xo = x * offsetRate.x;
				float yo = 1-((y + 1) * offsetRate.y);
				targetMaterial.mainTextureOffset = new Vector2(xo, yo);
				yield return new WaitForSeconds(frameTime);
				frameIndex++;
			}
			frameIndex = 0;
			// A zero scale samples a single texel across the whole surface until the next loop
			// restores the scale.
			targetMaterial.mainTextureScale = Vector2.zero;
			yield return new WaitForSeconds(frameDelay);
		}
	}
}
