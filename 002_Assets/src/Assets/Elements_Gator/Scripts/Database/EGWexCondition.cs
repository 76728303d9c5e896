using UnityEngine;

namespace DalvoDor.EGSystem
{
    // One weather condition of a preset (Clear, PartlyCloudy, Overcast, Storm): how long and how
    // likely it is, and the clouds, precipitation, temperature, fog, particles, wind and light it brings.
    [System.Serializable]
    public class EGWexCondition
    {
        public string Name;
        // Minutes the condition lasts, between x and y.
        public Vector2 ConditionLength;
        public float Probability;
        public float Overcast;
        public float OvcExposure;
        public float Horizon;
        public float Top;
        public float PrecipitationProbability;
        public float PrecipitationIntensity;
        public float Temperature;
        public float GFogHeight;
        public float GFogDensity;
        public float GFogScattSize;
        public float GFogContrast;
        public float ParticleCloudsAlpha;
        public float ParticleMistAlpha;
        public float MainWind;
        // Percent taken off the sun, moon and ambient light.
        public float LightsModifier;

        public void Init(string pName, float pProbability, float pOvercast, float pOvcExposure, float pHorizon, float pTop,
            float pGFogHeight, float pGFogDensity, float pGFogScattSize, float pGFogContrast, float pLightsModifier)
        {
            Name = pName;
            Probability = pProbability;
            Overcast = pOvercast;
            OvcExposure = pOvcExposure;
            Horizon = pHorizon;
            Top = pTop;
            GFogHeight = pGFogHeight;
            GFogDensity = pGFogDensity;
            GFogScattSize = pGFogScattSize;
            GFogContrast = pGFogContrast;
            LightsModifier = pLightsModifier;
        }

        public float GetLength()
        {
            return Random.Range(ConditionLength.x, ConditionLength.y);
        }
    }
}
