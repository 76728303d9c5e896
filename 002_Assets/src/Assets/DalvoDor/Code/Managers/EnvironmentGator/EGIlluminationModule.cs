/*
 * Maps the loaded preset's ambient light source onto Unity's global ambient mode. OnEnable records
 * the module's name, ID, description, type and revision through the base EGModule. InitLogics
 * attaches the owner, reads the preset and writes RenderSettings.ambientMode once. Nothing is
 * applied per frame.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityStandardAssets.ImageEffects;

namespace DalvoDor.EGSystem
{
    #region EGIlluminationModule
    [System.Serializable]
    public class EGIlluminationModule : EGModule
    {
        public EGIlluminationModule ()
        {
        }

        /// <summary>
        /// Unity calls this whenever the asset is enabled, so the metadata is set again on every
        /// load and does not depend on serialized values alone.
        /// </summary>
        public void OnEnable ()
        {
            InitModuleInfos ( "Illumination" ,
                              6 ,
                              null ,
                              "Lighting manager.\n" +
                              "Most of the Illumination options are spread in other modules or set by using the Unity Lighting panel. Read the Doc for more infos." ,
                              EGModule.ModuleType.Primary ,
                              0.6f );
        }

        public override void InitModuleInfos ( string pName ,
                                               int pID ,
                                               Sprite pIcon ,
                                               string pDescription ,
                                               ModuleType mType ,
                                               float ScriptRevisionNumber )
        {
            base.InitModuleInfos ( pName , pID , pIcon , pDescription , mType , ScriptRevisionNumber );
        }

        public override void InitLogics ( EGEngine pOwner )
        {
            base.InitLogics ( pOwner );
            // MLoadedPreset is read here, so the preset must already have been attached with
            // InitContent.
            SetAmbientLightSource ( MLoadedPreset.AmbientLightSource );
        }

        public void MUpdate ()
        {
        }

        #region Internal Universal Fuctions
        private void SetAmbientLightSource ( EGPreset.AmbientLightSources sourceType )
        {
            // Skybox maps to AmbientMode.Skybox, Color to Flat and Gradient to Trilight. Any other
            // value leaves the current ambient mode as it was.
            switch ( sourceType )
            {
                case EGPreset.AmbientLightSources.Skybox:
                    {
                        RenderSettings.ambientMode = AmbientMode.Skybox;
                        break;
                    }
                case EGPreset.AmbientLightSources.Color:
                    {
                        RenderSettings.ambientMode = AmbientMode.Flat;
                        break;
                    }
                case EGPreset.AmbientLightSources.Gradient:
                {
                    RenderSettings.ambientMode = AmbientMode.Trilight;
                    break;
                }
            }
        }
        #endregion
    }
    #endregion
}
