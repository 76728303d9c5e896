/*
 * Acts as a wave-table water source whose flow is generated rather than measured. Velocity is set
 * to a fixed local direction scaled by Force and smooth Perlin noise. While SetDragToGold is set,
 * a contact trigger raises the drag of gold-bearing volumes that are inside it.
 */
using UnityEngine;

namespace GoldDigger
{
    public class PanningWaterWaveTable : PanningWater
    {
        public Vector3 Direction;
        public float Speed;
        public float Force;

        private float _Time;

        public bool SetDragToGold = true;
        public ContactForwarder Contact;

        public void Start()
        {
            if(SetDragToGold)
            {
                // These subscriptions are made only when SetDragToGold is set, so otherwise drag
                // is never changed.
                Contact.TriggerEnterEvent += Contact_TriggerEnterEvent;
                Contact.TriggerExitEvent += Contact_TriggerExitrEvent;
            }
        }

        private void Contact_TriggerEnterEvent(Collider collider)
        {
            if(collider.GetComponent<PanningVolume>() && collider.GetComponent<PanningVolume>().GoldVolume > 0)
            {
                // Drag goes up by one on entry and down by one on exit, so overlapping sources
                // stack and unwind.
                collider.GetComponent<Rigidbody>().drag++;
            }
        }

        private void Contact_TriggerExitrEvent(Collider collider)
        {
            if (collider.GetComponent<PanningVolume>() && collider.GetComponent<PanningVolume>().GoldVolume > 0)
            {
                collider.GetComponent<Rigidbody>().drag--;
            }
        }

        public override void FixedUpdate()
        {
            // The noise varies smoothly from roughly 0 to 1, and Speed sets how fast it scrolls.
            // PanningVolumeWaveTable divides this by the step, so Force 1, noise 0.5 and a 0.02 s
            // step give 25 units per second.
            Velocity = transform.TransformDirection(Direction.normalized) * Force * Mathf.PerlinNoise(0, _Time);
            _Time += Time.fixedDeltaTime * Speed;
        }
    }

}
