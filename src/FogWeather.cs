/*
 * Lays a copy of the map mesh just above the map with a noise texture and scrolls that texture so
 * the fog drifts. The texture is static, built once from Perlin noise at the ground texture's size
 * and reused by later instances. Each update adds a constant drift plus a term from the map's
 * movement direction and speed, so the fog moves along with the map. Ending the effect completes
 * it at once.
 */
using UnityEngine;

public class FogWeather : WeatherEffect {
    MeshRenderer mr;
    public Material material;
    public float scrollSpeed = 0.25f;
    static Texture2D fogTexture;

    public override void BeginEffect()
    {
        GameObject mesh = GameMap.GetInstance().GetMeshObject();
        GameObject instMesh = Instantiate(mesh) as GameObject;
        instMesh.transform.parent = transform;

        mr = instMesh.GetComponentInChildren<MeshRenderer>();
        mr.material = material;

        Vector3 pos = instMesh.transform.position;
        // Raised 0.33 units so the fog sits above the ground mesh it copies.
        pos.y += 0.33f;
        instMesh.transform.position = pos;

        if (fogTexture == null)
        {
            CreateFogTexture();
        }

        material.mainTexture = fogTexture;

    }

    void CreateFogTexture()
    {
        Texture2D groundTexture = GameMap.GetInstance().GetGroundTexture();
        fogTexture = new Texture2D(groundTexture.width, groundTexture.height, TextureFormat.ARGB32, false);

        // Point filtering keeps each noise texel a hard-edged block.
        fogTexture.filterMode = FilterMode.Point;

        for (int x = 0; x < groundTexture.width; x++)
        {
            float sampleX = (float)x / groundTexture.width;
            for (int y = 0; y < groundTexture.height; y++)
            {
                float sampleY = (float)y / groundTexture.height;

                fogTexture.SetPixel(x, y, GetFogColorAt(sampleX, sampleY));

            }
        }

        fogTexture.Apply();
    }

    Color GetFogColorAt(float x, float y)
    {
        // Scaling by 33 spreads many noise cells across the texture; the sample becomes the alpha
        // of a fixed grey.
        float sample = Mathf.PerlinNoise(x * 33, y*33);
        return new Color(0.75f,0.75f,0.75f,sample);
    }

    public override void UpdateEffect(float deltaTime)
    {
        Vector2 offset = material.mainTextureOffset;
        offset.x += deltaTime * scrollSpeed;

        Vector2 direction = GameMap.GetInstance().GetMovementDirection();

        // Dividing by texture size turns the speed into an offset rate; e.g. speed 64 on a texture
        // 256 wide adds 0.25 per second.
        offset.x += direction.x * GameMap.GetInstance().GetMovementSpeed() / fogTexture.width * deltaTime;
        offset.y += direction.y * GameMap.GetInstance().GetMovementSpeed() / fogTexture.height * deltaTime;

        material.mainTextureOffset = offset;
    }

    public override void Refresh()
    {
    }

    public override void EndEffect()
    {
        Complete();
    }

    public override void OnDestroy()
    {
    }

    public override void OnInitializeToQuality(PlatformOptimizer.QualityLevel qualityLevel)
    {
    }

    public override void OnQualityLevelChanged(PlatformOptimizer.QualityLevel qualityLevel)
    {
    }
}
