using UnityEngine;

/// <summary>
/// Editor-placeable structure that owns a grid highlight and placement/selection sounds; outside
/// the "MP Editor" scene it strips its editor-only parts.
/// </summary>
public class MPEStructureItem : MPEObject
{
    public GameObject highLight;
    Material _highLightMat;

    public AudioSource m_PlacementSound;
    public AudioSource m_SelectedSound;

    bool _showClear = true;

    public void PlayPlacementSound()
    {
        if (m_PlacementSound != null)
            m_PlacementSound.Play();
    }

    public void PlaySelectedSound()
    {
        if (m_SelectedSound != null)
            m_SelectedSound.Play();
    }

    // Use this for initialization
    void Awake()
    {
        // Enemies placed outside the editor lose their box collider and this component, so the
        // code below runs on a component already marked for destruction.
        if (gameObject.tag == "Enemies")
        {
            if (Application.loadedLevelName != "MP Editor")
            {
                BoxCollider bc = GetComponent<BoxCollider>();
                if (bc)
                    Destroy(bc);
                Destroy(this);
            }
            else
            {
                // In the editor, pathing is disabled so placed enemies stay where they were
                // dropped.
                EnemyPathing ep = GetComponent<EnemyPathing>();
                if (ep)
                    ep.enabled = false;
            }
        }

        if (Application.loadedLevelName != "MP Editor")
        {
            if (highLight != null)
                Destroy(highLight);
        }
        else
        {
            // Only a box collider on an object with the same name as this one stays enabled, so
            // picking and placement hit one collider per structure.
            BoxCollider[] cs = GetComponentsInChildren<BoxCollider>();
            foreach (BoxCollider c in cs)
                if (c.name != name)
                    c.enabled = false;
        }

        if (highLight != null)
        {
            // Reading renderer.material gives this object its own material instance, so the colour
            // changes below affect only this highlight.
            _highLightMat = highLight.renderer.material;
            _highLightMat.SetColor("_MainColor", Color.green);
            // The highlight starts hidden and green, matching _showClear being true.
            ShowGrid(false);
        }
    }

    void Start()
    {
        // Spawn the name panel.
        SpawnNamePanel();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnDestroy()
    {
        // The controller may already be gone when the scene unloads, so the grid is only touched
        // while it still exists.
        if (Application.loadedLevelName == "MP Editor" &&
            MPEController.instance != null)
        {
            MPEGrid grid = MPEController.instance.grid;
            if (grid.initialized)
            {
                Vector3 pos = transform.localPosition;
                // Only instantiated copies still placed in the base free their grid squares; one
                // already taken out (unparented, its squares freed) skips EmptyGridSquares.
                if (name.Contains("Clone") && transform.parent != null)
                    grid.EmptyGridSquares(pos.x, pos.z, this);
            }
        }
    }

    public override void CalcGridSpaces()
    {
        base.CalcGridSpaces();
        if (highLight)
        {
            Transform par = transform;
            Transform hl = highLight.transform;

            // Reset any rotation since it won't work well with the shader.
            hl.rotation = Quaternion.identity;

            // Set the scale to be the size of the structure.
            float sx = xSize / 2.0f;
            // Worked example: a structure 4 by 2 squares gives a highlight scale of 2 by 1.
            float sz = zSize / 2.0f;

            // Auto-correct for incorrect scale on parent.
            if (par.localScale.x != 1.0f)
                sx *= 1.0f / par.localScale.x;

            // Dividing by the parent scale cancels it: with a parent x scale of 2, sx of 2 becomes
            // 1, so the world size is unchanged.
            if (par.localScale.z != 1.0f)
                sz *= 1.0f / par.localScale.z;

            hl.localScale = new Vector3(sx, 1.0f, sz);

            // Reload into material if needed.
            if (_highLightMat == null)
                _highLightMat = highLight.renderer.material;

            // Tile texture to nice big green squares.
            _highLightMat.mainTextureScale = new Vector2(xSize, zSize);
        }
    }

    /// <summary>
    /// Throws if highLight is null; Awake destroys highLight outside the editor scene.
    /// </summary>
    public void ShowGrid(bool display = true)
    {
        highLight.SetActive(display);
    }

    /// <summary>
    /// The flag keeps SetColor from being called again when the state is unchanged; _highLightMat
    /// must already be set.
    /// </summary>
    public void SetClear()
    {
        if (!_showClear)
        {
            _showClear = true;
            _highLightMat.SetColor("_MainColor", Color.green);
        }
    }

    public void SetBlocked()
    {
        if (_showClear)
        {
            _showClear = false;
            _highLightMat.SetColor("_MainColor", Color.red);
        }
    }
}
