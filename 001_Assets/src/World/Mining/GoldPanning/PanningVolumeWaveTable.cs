/*
 * Runs the physics step for a panning volume on the wave table. Flow from every water source adds
 * up into a single force on the rigidbody. While a source counts as in water and is moving, a
 * dirt-covered piece first loses its dirt shell and then blends its material toward gold.
 */
using UnityEngine;

namespace GoldDigger
{
    public class PanningVolumeWaveTable : PanningVolume
    {
        public override void FixedUpdate()
        {
            if (MyRigidbody == null)
                return;

            var centralForce = Vector3.zero;

            for (int i = 0; i < _PanningWater.Count; i++)
            {
                // Velocity is the displacement per step, so dividing by the step time gives units
                // per second.
                var waterVelocity = _PanningWater[i].Velocity / Time.fixedDeltaTime;
                var normVelocity = waterVelocity;
                // This has the Stokes-drag form 6πrv, with the radius taken from the local X scale
                // and an extra factor of 0.3.
                centralForce += Mathf.PI * 6f * transform.localScale.x * normVelocity * 0.3f;

                if (_PanningWater[i].IsInWater())
                {
                    if (IsDirtGold && normVelocity.sqrMagnitude > 0)
                    {
                        if (_inDirt)
                        {
                            var scale = _dirtTransform.localScale.x;
                            // Time.deltaTime inside FixedUpdate is the fixed step. The dirt shell
                            // shrinks by 0.1 per second, so going from scale 1.0 to 0.8 takes 2
                            // seconds, after which it is hidden.
                            scale = Mathf.MoveTowards(scale, 0.8f, Time.deltaTime * 0.1f);
                            _dirtTransform.localScale = new Vector3(scale, scale, scale);
                            if (scale == 0.8f)
                            {
                                _inDirt = false;
                                _dirtTransform.GetComponent<Renderer>().enabled = false;
                            }
                        }
                        else
                        {
                            // The blend from dirt to gold takes 10 seconds from 0, and
                            // ChangeToGolden runs once the blend reaches 1.
                            _materialScale = Mathf.MoveTowards(_materialScale, 1, Time.deltaTime * 0.1f);
                            _myRenderer.material.Lerp(_dirtMaterial, _mySMaterial, _materialScale);
                            if (_materialScale == 1)
                                ChangeToGolden();
                        }
                    }
                }
            }

            // Fewer than two sources push along the flow at 60 times mass, while two or more push
            // against it at 30 times mass. Scaling by mass makes the acceleration the same for
            // every piece.
            if(_PanningWater.Count < 2)
                MyRigidbody.AddForce(centralForce * 60f * MyRigidbody.mass);
            else
                MyRigidbody.AddForce(-centralForce * 30f * MyRigidbody.mass);
        }
    }

}
