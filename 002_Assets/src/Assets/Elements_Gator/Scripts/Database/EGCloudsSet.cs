using DalvoDor.EGSystem.Enumerations;
using UnityEngine;

namespace DalvoDor.EGSystem
{
    // Textures and settings of the three cloud domes (GSphere 1 overcast, 2 horizon, 3 top).
    [System.Serializable]
    public class EGCloudsSet
    {
        public float TransitionsSpeed;

        public Texture GS1Texture;
        public Color GS1Color;
        public bool GS1IsActive;

        public Texture GS2Texture;
        public Color GS2Color;
        public bool GS2IsActive;
        public float GS2Tile_X;
        public float GS2Tile_Y;
        public float GS2Offset_X;
        public float GS2Offset_Y;
        public float GS2PerlinSpeed;
        public float GS2PerlinScale;
        public float GS2MaxBrightness;
        public EGEnumerations.GSShaderTypes GS2ShaderType;

        public Texture GS3Texture;
        public Color GS3Color;
        public bool GS3IsActive;
        public float GS3Tile_X;
        public float GS3Tile_Y;
        public float GS3Offset_X;
        public float GS3Offset_Y;
        public float GS3PerlinSpeed;
        public float GS3PerlinScale;
        public float GS3MaxBrightness;
    }
}
