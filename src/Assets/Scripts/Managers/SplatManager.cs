/*
 * Creates and tracks paint splats as a scene-wide singleton. CreatePortalSplat spawns a portal
 * splat, backs it with a RaySplat from CreateBackgroundSplat, and mixes it with nearby portals
 * before registering it in _splatPortals. The IsInPortal, IsInPortalWithColor and
 * GetPortalsInRange queries search that list by distance. Background splats share one material per
 * blurred texture through GetMaterial, which clones the base material built in Start, so splats
 * need Start to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Blobs;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Extensions;
using Assets.Scripts.Helpers;
using Assets.Scripts.Items;
using Assets.Scripts.Misc;
using Assets.Scripts.Splats;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class SplatManager : MonoBehaviour
    {
        /// <summary>
        /// Growth time that RaySplat waits before starting its dry-out fade.
        /// </summary>
        public const float splatGrowthInSeconds = 0.1f;
        private float maxDistForCornerSplat = .5f;

        public GameObject warningMarker;
        public List<Splat_Sprite> spriteList;
        public GameObject paintSplashPortalPrefab;
        public GameObject overlapSplatPrefab;
        public GameObject backgroundSplatPrefab;

        public static SplatManager Instance
        {
            get
            {
                // Found by a scene search once and then cached. If no SplatManager exists, an
                // error is logged and null is returned.
                if (!_instance)
                {
                    _instance = FindObjectOfType<SplatManager>();
                    if (!_instance)
                    {
                        CustomLogger.LogError("Background object with SplatManager is missing");
                    }
                }
                return _instance;
            }
        }

        private static SplatManager _instance;

        public MeshCreator Creator
        {
            get
            {
                if (!_creator)
                {
                    _creator = GetComponent<MeshCreator>();
                }
                return _creator;
            }
        }

        public static bool IsCreatingSplat
        {
            get
            {
                return _isCreatingSplat;
            }

            set
            {
                _isCreatingSplat = value;
            }
        }

        private static bool _isCreatingSplat;

        private MeshCreator _creator;
        private Shader _shader;
        private Material _splatMaterial;

        private List<Material> splatMaterials = new List<Material>();
        private List<PaintSplashPortal> _splatPortals = new List<PaintSplashPortal>();

        private void Start()
        {
            _shader = Shader.Find("Mobile/Particles/Alpha Blended");
            // Base material that GetMaterial clones once per texture.
            _splatMaterial = new Material(_shader);
        }

        public static PaintSplashPortal CreatePortalSplat(Vector2 pos, Vector2 direction, BlobColor color, Collider2D wallToPassThrough,float alpha = 1, float scale = 1, int excludeIndex = -1)
        {
            Vector3 pos1 = pos;

            // Starting from excludeIndex makes the loop draw at least once and redraw until the
            // index differs. With the default of -1, the first draw always passes.
            int rand = excludeIndex;
            while (rand == excludeIndex)
            {
                rand = UnityEngine.Random.Range(0, Instance.spriteList.Count);
            }
            pos1.z = ZIndexManager.GetZIndex(ObjectName.Splat_Wall);
            PaintSplashPortal psp = Instantiate(Instance.paintSplashPortalPrefab, pos1, Quaternion.identity).GetComponent<PaintSplashPortal>();

            psp.CurrentColor = color;
            psp.wallCollider = wallToPassThrough;
            psp.SetSprite(rand);
            psp.SetColor(color, alpha);
            psp.transform.localScale = Vector3.one * scale;
            psp.transform.up = direction.normalized;

            // The background splat reuses the portal's sprite index, so its blurred texture
            // matches the sprite chosen above.
            RaySplat rs = CreateBackgroundSplat(pos, direction, color, psp.SpriteIndex, scale, .9f, false);
            psp.backgroundSplat = rs;
            
            psp.StartGrowing(scale);

            // The check runs before the portal is added to _splatPortals, so the range search
            // cannot find the new portal itself.
            Instance.CheckOverlappingPortals(psp);

            Instance._splatPortals.Add(psp);

            // Brown portals also get a warning marker at the same spot.
            if (psp.CurrentColor == BlobColor.Brown)
            {
                CreateWarningMarker(pos);
            }

            return psp;
        }
        public static RaySplat CreateBackgroundSplat(Vector3 position, Vector2 direction, BlobColor newColor, int newSpriteIndex = -1, float scale = 1f,float alpha = 1, bool ignoreWalls = false, bool hitWall = true)
        {
            
            // -1 selects a random sprite.
            if (newSpriteIndex == -1)
            {
                newSpriteIndex = UnityEngine.Random.Range(0, Instance.spriteList.Count);
            }
            GameObject bg = Instantiate(Instance.backgroundSplatPrefab);
            // Background splats take their z from GetSplatZIndex rather than from the position
            // passed in.
            position.z = Manager.ZIndexManager.GetSplatZIndex();
            bg.transform.localScale = Vector3.one* scale;
            bg.transform.position = position;
            bg.transform.up = direction.normalized;
            RaySplat rs = bg.GetComponentInChildren<RaySplat>();
            rs.Init(newColor);
            Renderer rend = bg.GetComponentInChildren<Renderer>();
            // Because sharedMaterial comes from GetMaterial, splats with the same blurred texture
            // share one material instance.
            rend.sharedMaterial = Instance.GetMaterial(Instance.spriteList[newSpriteIndex].blurredTexture);
            return rs;
        }
        
        

        /// <summary>
        /// Uses the first registered portal's Size as the radius for every portal, and returns the
        /// first match in list order, or null.
        /// </summary>
        public static PaintSplashPortal IsInPortal(Vector2 pos)
        {
            if (Instance._splatPortals.Count < 1)
            {
                return null;
            }
            PaintSplashPortal[] portals = GetPortalsInRange(pos, Instance._splatPortals[0].Size);
            if (portals == null)
            {
                return null;
            }
            return portals[0];
        }

        /// <summary>
        /// The distance test is strict. The method returns null rather than an empty array, so
        /// callers must check for null.
        /// </summary>
        public static PaintSplashPortal[] GetPortalsInRange(Vector2 pos, float distance)
        {
            PaintSplashPortal[] result = Instance._splatPortals.Where(
                x => Vector2.Distance(pos, x.transform.position) < distance).ToArray();
            if (result.Length == 0)
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Each portal is tested against its own Size. Returns the position of the first portal in
        /// range whose colour equals blobColor, or null.
        /// </summary>
        public static Vector2? IsInPortal(Vector2 pos, BlobColor blobColor)
        {
            if (Instance._splatPortals.Count < 1)
            {
                return null;
            }
            PaintSplashPortal[] result = Instance._splatPortals.Where(
                x => Vector2.Distance(pos, x.transform.position) < x.Size).ToArray();
            if (result.Length == 0)
            {
                return null;
            }

            foreach (PaintSplashPortal psp in result)
            {
                if (psp.CurrentColor == blobColor)
                {
                    return psp.transform.position;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs the same search as the position overload but returns the portal itself.
        /// </summary>
        public static PaintSplashPortal IsInPortalWithColor(Vector2 pos, BlobColor blobColor)
        {
            if (Instance._splatPortals.Count < 1)
            {
                return null;
            }
            PaintSplashPortal[] result = Instance._splatPortals.Where(
                x => Vector2.Distance(pos, x.transform.position) < x.Size).ToArray();
            if (result.Length == 0)
            {
                return null;
            }

            foreach (PaintSplashPortal psp in result)
            {
                if (psp.CurrentColor == blobColor)
                {
                    return psp;
                }
            }

            return null;
        }

        /// <summary>
        /// Only unregisters the portal; the portal object is not destroyed here.
        /// </summary>
        public static void RemovePortalSplat(PaintSplashPortal psp)
        {
            Instance._splatPortals.Remove(psp);
        }

        public static void CreateWarningMarker(Vector2 pos)
        {
            GameObject wm = Instantiate(Instance.warningMarker);
            wm.transform.position = pos;
        }

        /// <summary>
        /// Searches linearly by mainTexture. A miss clones _splatMaterial, sets the texture and
        /// caches the result, so each texture gets one material.
        /// </summary>
        public Material GetMaterial(Texture2D texture)
        {
            foreach (Material material in splatMaterials)
            {
                if (material.mainTexture == texture)
                {
                    return material;
                }
            }

            Material newMat = new Material(_splatMaterial);
            newMat.mainTexture = texture;
            splatMaterials.Add(newMat);
            return newMat;
        }

        public static Sprite GetSprite(int spriteId)
        {
            return Instance.spriteList[spriteId].sprite;
        }

        private void CheckOverlappingPortals(PaintSplashPortal check)
        {
            // The range is 1.75 times the new portal's Size; for example, Size 2 gives 3.5.
            PaintSplashPortal[] inRange = GetPortalsInRange(check.transform.position, check.Size * 1.75f);
            if (inRange != null && inRange.Length > 0)
            {
                foreach (PaintSplashPortal other in inRange)
                {
                    Colorable.MixObjects(check, other);
                    // After each MixObjects call, both background splats are recoloured to the new
                    // portal's colour as it stands after that call.
                    check.backgroundSplat.UpdateColor(check.CurrentColor);
                    other.backgroundSplat.UpdateColor(check.CurrentColor);
                }
            }
        }

    }
}
