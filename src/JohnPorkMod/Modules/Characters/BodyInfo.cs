using UnityEngine;

namespace JohnPorkMod.Modules.Characters
{
    /// <summary>What Prefabs.CreateBodyPrefab sets on the new body.</summary>
    public class BodyInfo
    {
        public string bodyName;
        public string bodyNameToken;
        public string subtitleNameToken;
        public Color bodyColor;
        public Texture characterPortrait;
        public GameObject crosshair;
        public GameObject podPrefab;
        // corpo do jogo clonado, sem o sufixo "Body"
        public string bodyNameToClone;
        public float cameraParamsDepth;
    }
}
