/*
 * Holds inspector settings for painting or erasing resource piles on terrain. These are a layer
 * mask, an erase flag, a brush radius, the resource building asset, the block prefab, a parent
 * transform, and the terrain grid and building managers.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using PC;
using PC.WorldView;
using UnityEngine;
using PC.TerrainGrid;

public class ResourcePainter : SerializedMonoBehaviour
{
   
    [SerializeField]
    LayerMask layerMask; 


    [SerializeField]
    private bool erasing;

    /// <summary>
    /// The inspector slider keeps radius between 1 and 30, the same bounds as radiusMin and
    /// radiusMax.
    /// </summary>
    [SerializeField]
    [Range(1, 30)]
    private float radius = 15;

    [SerializeField]
    PCBuildingAsset resourceBuilding;



    [SerializeField]
    Transform container;

    List<ResourcesBlockComponent> resources;

    [SerializeField]
    PCTerrainGridController terrainGridController;

    [SerializeField]
    ResourcesBlockComponent resourcesBlockPrefab;
    
    [SerializeField]
    PCBuildingManager BuildingManager;

    [SerializeField]
    bool enableScroll;

    bool isDrawing;

    const float radiusMin = 1;
    const float radiusMax = 30;

    void Awake()
    {
        // The component starts disabled, so Unity sends it no per-frame callbacks until enabled is
        // set to true.
        enabled = false;
    }

    void Activate()
    {
    }
    void Deactivate()
    {
    }
    void OnDrawGizmosSelected()
    {
    }
    void Tick(Vector3 position, float range)
    {

    }

    void Erase(Vector3 position)
    {
    }

    void SpawnPile(Vector3 position)
    {
    }
}
