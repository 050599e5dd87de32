/*
 * Builds a strip mesh of rolling scenery along each map row, with heights taken from an animation
 * curve, and keeps it following the map. BeginEffect builds the mesh once; each update moves the
 * object to the tile at (0, 0), recomputes the raised vertices' heights from the curve, the
 * player's walk progress and time, and recolors vertices only when the map's world coordinates
 * change. Each tile's vertex group takes that tile's map color, and greyscale tiles are made fully
 * transparent.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProceduralScenery : WeatherEffect {

    [System.Serializable]
    public class ColorMapping
    {
        public List<int> colorIndices;
        public GameTile tile;

        public ColorMapping(List<int> colorIndices, GameTile tile)
        {
            this.tile = tile;
            this.colorIndices = colorIndices;
        }

        public void ColorSet(Color[] colors)
        {
            Color newColor = GameMap.GetInstance().GetNodeForGameCoord(tile.x, tile.y).color;

            // Alpha 0 hides scenery on greyscale tiles; colored tiles are made opaque.
            if (ColorUtilities.IsGreyscale(newColor))
            {
                newColor.a = 0;
            }
            else
            {
                newColor.a = 1;
            }

            for(int i=0;i<colorIndices.Count;i++){
                colors[colorIndices[i]] = newColor;
            }

        }

    }

    public AnimationCurve sceneryCurve;
    public int granularity;
    public float maxHeight;
    public float minHeight;

    /// <summary>
    /// Cached maxHeight minus minHeight, set in BeginEffect before the mesh is built.
    /// </summary>
    float heightInterval;
    public float curveDistribution;
    public float updateRate;
    MeshFilter meshFilter;
    Mesh mesh;
    Transform _procTransform;

    public Transform procTransform
    {
        get
        {
            if(_procTransform == null)
            {
                _procTransform = transform;
            }
            return _procTransform;
        }
    }

    /// <summary>
    /// One entry per movable vertex: x is the column, y the position within the tile segment (0 to
    /// 1), z the vertex index and w the row offset.
    /// </summary>
    List<Vector4> topIndices = new List<Vector4>();
    public List<ColorMapping> colorMapping = new List<ColorMapping>();
    public float maxRowOffset;
    public bool randomiseOffset;
    /// <summary>
    /// Last world coordinates the colors were built for, starting at -1.
    /// </summary>
    int w_x = -1;
    int w_y = -1;
    GameTile rootTile;
    Vector3 tileOffset;

    void InitializeScenery()
    {
        tileOffset = new Vector3(-0.5f * GameMap.GetInstance().tileSize, 0, 0.4f * GameMap.GetInstance().tileSize);
        procTransform.position = GameMap.GetInstance().GetTileAt(0, 0).position;
        GameTile[,] tiles = GetTileRows();

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<Vector3> normals = new List<Vector3>();
        List<int> triangles = new List<int>();

        //Fill out the vertices
        for (int y = 0; y < tiles.GetLength(0); y++)
        {
            List<int> rowIndices = new List<int>();

            // Rows are staggered so their curves do not line up; e.g. maxRowOffset 0.3 gives row 2
            // an offset of 0.6, unless randomiseOffset draws a value between 0 and maxRowOffset.
            float rowOffset = y * maxRowOffset;

            if (randomiseOffset)
            {
                rowOffset = Random.Range(0, maxRowOffset);
            }
            
            // Each segment runs from one tile to the next, so a row of N tiles yields N - 1
            // segments.
            for (int x = 0; x < tiles.GetLength(1) - 1; x++)
            {
                Vector3 left = procTransform.InverseTransformPoint(tiles[y, x].position);
                Vector3 right = procTransform.InverseTransformPoint(tiles[y, x + 1].position);

                float value = 0;
                Vector3 pos = Vector3.zero;
                List<int> colorIndices = new List<int>();
                for (int i = 0; i < granularity; i++)
                {
                    // granularity samples per segment; e.g. granularity 4 puts samples at 0, 0.25,
                    // 0.5 and 0.75 of the way to the next tile, leaving the endpoint to the next
                    // segment.
                    value = (float)i / granularity;
                    pos = Vector3.Lerp(left, right, value) + tileOffset;
                    pos.y = 0;

                    //create the first of the set of bottom vertices
                    vertices.Add(pos);
                    rowIndices.Add(vertices.Count - 1);
                    colorIndices.Add(vertices.Count - 1);

                    uvs.Add(new Vector2(value, 0));
                    normals.Add(Vector3.forward);

                    //create the second of the set of bottom vertices
                    vertices.Add(pos);
                    rowIndices.Add(vertices.Count - 1);
                    colorIndices.Add(vertices.Count - 1);

                    uvs.Add(new Vector2(value, 1));
                    normals.Add(Vector3.forward);
                    topIndices.Add(new Vector4(x, value, vertices.Count - 1,rowOffset));
                }
                

                ColorMapping newMapping = new ColorMapping(colorIndices, tiles[y, x]);
                colorMapping.Add(newMapping);
            }


            // Triangles are built over a sliding window of four row indices that advances one
            // index at a time, joining each sample's ground and raised vertices to the next
            // sample's, so the strip runs unbroken across the whole row.
            for (int i = 0; i < rowIndices.Count - 3; i++)
            {
                triangles.Add(rowIndices[i]);
                triangles.Add(rowIndices[i + 1]);
                triangles.Add(rowIndices[i + 2]);

                triangles.Add(rowIndices[i + 1]);
                triangles.Add(rowIndices[i + 3]);
                triangles.Add(rowIndices[i + 2]);
            }
        }

        mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.normals = normals.ToArray();

        UpdateColors(true);

        mesh.SetIndices(triangles.ToArray(), MeshTopology.Triangles, 0);

        meshFilter.mesh = mesh;

        UpdateColors(true);
    }

    void UpdateVertices()
    {
        Vector3[] newVertices = mesh.vertices;


        // Fraction of the current step the player has walked, used to slide the curve sideways
        // during a step.
        float walkProgress = GameMap.GetInstance().GetPlayer().GetCurrentWalkTime() / GameMap.GetInstance().GetPlayer().walkSpeed;

        float offset = GameMap.GetInstance().GetMovementDirection().x * walkProgress;

        for (int i = 0; i < topIndices.Count; i++)
        {
            int index = (int)topIndices[i].z;

            // The curve input is the walk offset plus the vertex's stored position and row
            // offset, as when the mesh was built, plus time scaled by updateRate, so the scenery
            // both slides with walking and animates on its own.
            float height = GetHeightAt((int)topIndices[i].x, offset + (topIndices[i].y+topIndices[i].w) , minHeight, maxHeight, Time.time);
            newVertices[index].y = height;
        }

        mesh.vertices = newVertices;

        UpdateColors(false);
    }

    void UpdateColors(bool forceUpdate)
    {
        int x = GameMap.GetInstance().world_x;
        int y = GameMap.GetInstance().world_y;

        // forceUpdate rebuilds colors even when world coordinates are unchanged, as during first
        // construction.
        if ((w_x != x || w_y != y) || forceUpdate)
        {
            //Only update the colors when we change world coordinates
            w_x = x;
            w_y = y;

            // Vertices that no mapping covers keep the default transparent black.
            Color[] colors = new Color[mesh.vertexCount];

            //Iterate through our color mappings, applying the relevant colors
            for (int i = 0; i < colorMapping.Count; i++)
            {
                colorMapping[i].ColorSet(colors);
            }

            mesh.colors = colors;
        }
    }

    float GetHeightAt(int column, float offset, float minHeight, float maxHeight, float timeOffset)
    {
        // E.g. column 2, offset 0.25, curveDistribution 0.1 and no time give curve input 0.225; a
        // curve value of 0.5 with heights 1 to 3 gives 1 + 0.5 * 2 = 2.
        float value = (column + offset) * curveDistribution + timeOffset * updateRate;
        float normalisedHeight = sceneryCurve.Evaluate(value);
        float height = normalisedHeight * heightInterval + minHeight;
        return height;
    }


    public GameTile[,] GetTileRows()
    {
        // Indexed [row, column], the reverse of GetTileAt's (x, y) argument order.
        GameTile[,] tiles = new GameTile[GameMap.GetInstance().mapHeight, GameMap.GetInstance().mapWidth];
        for (int y = 0; y < tiles.GetLength(0); y++)
        {
            for (int x = 0; x < tiles.GetLength(1); x++)
            {

                tiles[y, x] = (GameMap.GetInstance().GetTileAt(x, y));
            }
        }
        return tiles;
    }

    public override void OnInitializeToQuality(PlatformOptimizer.QualityLevel qualityLevel)
    {
    }

    public override void OnQualityLevelChanged(PlatformOptimizer.QualityLevel qualityLevel)
    {
    }

    public override void BeginEffect()
    {
        // The mesh is built only on the first begin; later calls reuse it.
        if (mesh == null)
        {
            heightInterval = maxHeight - minHeight;

            meshFilter = GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                meshFilter = gameObject.AddComponent<MeshFilter>();
            }

            InitializeScenery();
        }

    }

    void UpdatePosition()
    {
        if(rootTile == null)
        {
            rootTile = GameMap.GetInstance().GetTileAt(0, 0);
        }
        procTransform.position = rootTile.position;
    }
    public override void UpdateEffect(float deltaTime)
    {
        UpdatePosition();
        UpdateVertices();
    }

    public override void Refresh()
    {
        
    }

    public override void EndEffect()
    {
    }

    public override void OnDestroy()
    {
    }
}
