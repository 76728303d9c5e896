/*
 * Enumerations for fog, sky, celestial bodies, geo spheres, ground elements and preset fields,
 * nested inside one class. Code therefore refers to them as EGEnumerations.FogColorModes and so
 * on. Unity stores serialized enum fields by their integer value, so reordering members changes
 * what saved data means.
 */
namespace DalvoDor.EGSystem.Enumerations
{
    public class EGEnumerations
    {
        #region Fog
        public enum FogColorModes
        {

            FogGradient,
            HorizonGradient,
            SunLight
        }
        public enum GlobalFogScaleMode
        {

            Custom,
            ToCamera,
            ToWorldScale
        }
        #endregion

        #region Sky
        public enum EGSkyBoxTypes
        {
            Simple,
            Advanced
        }

        #endregion

        #region Celestial Bodies
        public enum CelestialBodiesShaders
        {

            Transparent,
            Opaque,
            Fade

        }

        #endregion

        #region Geo Sphere
        /// <summary>
        /// The explicit values 0 to 2 fix each shader type's stored number even if members are
        /// later reordered.
        /// </summary>
        public enum GSShaderTypes
        {
            Default = 0,
            Lighter = 1,
            Darker = 2,
        }
        public enum GSphereTypes
        {
            Cloud,
            Generic,
        }
        public enum GSphereSubTypes
        {

            Overcast,
            Horizon,
            Top
        }
        public enum GSColorModes
        {
            Fix,
            FollowSun,
            FollowAmbient
        }
        #endregion

        #region Ground Mist
        public enum GElementType
        {
            Rain,
            Snow,
            Mist,
            Fx,
            Wind,
            Clouds
        }
        public enum GElementStates
        {
            Enabled,
            Disabled,
            StandBy
        }
        public enum GElementFxType
        {

            Custom,
            Dust,
            FlyingObject
        }
        #endregion


        /// <summary>
        /// NotDefined is last, so it has the value 3 and the three real field types keep 0 to 2.
        /// </summary>
        public enum PresetFieldTypes
        {
            Float,
            Curve,
            Gradient,
            NotDefined
        }
    }
}
