/*
 * Drives the water surface in a wave table on every physics step. The table's _EngineWorking flag
 * picks the running or idle material, and its _WaterWorking flag raises or lowers WaterPosition.
 * That level is then written to the local Y position, and the running material's wave amplitude is
 * scaled by how far the level sits above WaterMiddle. The level moves in two speed bands split at
 * WaterMiddle. The renderer is hidden once the water has drained to WaterMin or the table tips
 * over.
 */
using UnityEngine;

namespace GoldDigger
{
    public class WaterInWaveTableControler : MonoBehaviour
    {
        public Material IdleWater;
        public Material RunningWater;
        public FluvioWaterBase _waterBase;
        public WaveTable MyWaveTable;
        public Renderer MyRenderer;

        public float WaterPosition;

        public float WaterMax = 0.055f;
        public float WaterMiddle = -0.128f;
        public float WaterMin = -0.296f;

        private Material _currMaterial;

        private float _delta1, _delta2;
        private bool _isWaterEnabled;

        private Vector4 _defaultAmplitude;

        void Start()
        {
            // With the default levels, _delta1 = 0.183 / 3 = 0.061 per second, so the upper band
            // takes 3 seconds. _delta2 = 0.168 * 2 = 0.336, so the lower band takes half a second.
            _delta1 = (WaterMax - WaterMiddle)/3.0f;
            _delta2 = (WaterMiddle - WaterMin)*2f;
            // _isWaterEnabled is false, so the water starts hidden until FillWater shows it.
            MyRenderer.enabled = _isWaterEnabled;

            // The full amplitude is read once from the running material asset, and FixedUpdate
            // scales it from that base.
            _defaultAmplitude = RunningWater.GetVector("_GAmplitude");
        }

        void FixedUpdate()
        {
            // These are recomputed each step, so changing the three levels at runtime changes the
            // speeds right away.
            _delta1 = (WaterMax - WaterMiddle) / 3.0f;
            _delta2 = (WaterMiddle - WaterMin) * 2f;
            if (MyWaveTable._EngineWorking)
            {
                SetMaterial(RunningWater);
            }
            else
            {
                SetMaterial(IdleWater);
            }
            if(MyWaveTable._WaterWorking)
            {
                FillWater();
            }
            else
            {
                RemoveWater();
            }
            
            Vector3 localPos = transform.localPosition;
            localPos.y = WaterPosition;
            transform.localPosition = localPos;

            if(_currMaterial == RunningWater)
            {
                // waterK is 0 at or below WaterMiddle and 1 at WaterMax. For example, a level of
                // -0.0365 gives 0.0915 / 0.183 = 0.5, which is half amplitude.
                float waterK = Mathf.Max((WaterPosition - WaterMiddle)/(WaterMax - WaterMiddle), 0);
                Vector4 amplitude = _defaultAmplitude * waterK;
                // Renderer.material gives this renderer its own instance, so the shared
                // RunningWater asset keeps its default amplitude.
                MyRenderer.material.SetVector("_GAmplitude", amplitude);
            }


            //Hide water if WaveTable fall down
            if (transform.up.y < 0.5)
            {
                SetWater(false);
            }
        }

        /// <summary>
        /// The level climbs slowly at or above WaterMiddle and fast below it, then clamps at
        /// WaterMax.
        /// </summary>
        private void FillWater()
        {
            SetWater(true);

            if (WaterPosition >= WaterMax)
            {
                WaterPosition = WaterMax;
            }
            else if (WaterPosition >= WaterMiddle)
            {
                WaterPosition = Mathf.MoveTowards(WaterPosition, WaterMax, Time.fixedDeltaTime*_delta1);
            }
            else
            {
                WaterPosition = Mathf.MoveTowards(WaterPosition, WaterMax, Time.fixedDeltaTime * _delta2);
            }  
        }

        /// <summary>
        /// The level drains slowly down to WaterMiddle, then fast down to WaterMin. The renderer is
        /// hidden only on a step that starts at WaterMin or lower.
        /// </summary>
        private void RemoveWater()
        {
            if (WaterPosition > WaterMiddle)
            {
                WaterPosition = Mathf.MoveTowards(WaterPosition, WaterMiddle, Time.fixedDeltaTime*_delta1 );
            }
            else if (WaterPosition > WaterMin)
            {
                WaterPosition = Mathf.MoveTowards(WaterPosition, WaterMin, Time.fixedDeltaTime * _delta2);
            }
            else
            {
                SetWater(false);
            }
        }

        private void SetWater(bool enable)
        {
            
            if(MyRenderer.enabled != enable)
            {
                MyRenderer.enabled = enable;
            }
        }

        /// <summary>
        /// The material is assigned only on a change, and _currMaterial is what FixedUpdate
        /// compares against RunningWater.
        /// </summary>
        private void SetMaterial(Material newMat)
        {
            if (newMat != _currMaterial)
            {
                _currMaterial = newMat;
                MyRenderer.sharedMaterial = newMat;
            }
        }
    }

}
