using UnityEngine;

namespace GrimmMod.Modules.Characters
{
    // The values a character body is given.
    public class BodyInfo
    {
        public string bodyName;
        public string bodyNameToken;
        public string subtitleNameToken;

        public Texture characterPortrait;
        public Color bodyColor = Color.white;
        public float sortPosition;

        public GameObject crosshair;
        public GameObject podPrefab;

        public float maxHealth;
        public float healthRegen;
        public float armor;
        public float damage;
        public float moveSpeed;
        public int jumpCount;

        public Vector3 aimOriginPosition;
        public Vector3 cameraPivotPosition;
        public float cameraParamsVerticalOffset;
        public float cameraParamsDepth;
    }

    // A child of the model and the material it is drawn with.
    public class CustomRendererInfo
    {
        public string childName;
        public Material material;
    }
}
