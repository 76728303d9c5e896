/*
 * Records, per collider, the force and mean contact point of the latest collision. Start makes one
 * SForceData for each collider under StartFrom, keyed by collider instance ID. Collision enter,
 * stay and exit all write into the entry of the first contact's own collider. When anything was
 * written, FixedUpdate zeroes all entries. Unity runs FixedUpdate before the physics step's
 * collision callbacks, so the values stay readable until the next fixed step.
 */
using System.Collections.Generic;
using UnityEngine;

public class ForceForward : MonoBehaviour
{
    /// <summary>
    /// Set by OnCollision so ClearData can skip steps in which nothing was written.
    /// </summary>
    public bool _hastocleardata;

    /// <summary>
    /// Poczatkowe miejsce przypisania collidera
    /// </summary>
    public Transform StartFrom;

    [HideInInspector]
    public Dictionary<int, SForceData> ForcesData = new Dictionary<int, SForceData>();

    private void Start()
    {
        if (StartFrom == null)
        {
            StartFrom = transform;
        }

        //pobierz wszystkie dzieci i dodaj obiekty do slownika
        Collider[] collidersTransforms = StartFrom.GetComponentsInChildren<Collider>();
        for (int i = 0; i < collidersTransforms.Length; i++)
        {
            var collidersTransformsInstanceId = collidersTransforms[i].GetInstanceID();
            // GetComponentsInChildren returns each collider once, so every key is added only once.
            ForcesData.Add(collidersTransformsInstanceId, new SForceData());
        }
    }

    private void FixedUpdate()
    {
        //wyczysc dane na koncu kaldego cyklu aktualizacji
        ClearData();
        Rigidbody myRb = GetComponent<Rigidbody>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        OnCollision(collision);
    }

    private void OnCollision(Collision collision)
    {
        SForceData ForceData;

        Vector3 IntegralC = Vector3.zero;
        int contactsCount = collision.contacts.Length;
        if (contactsCount == 0)
        {
            return;
        }

        // The entry is chosen by the first contact only. Colliders not found under StartFrom are
        // ignored.
        int contactID = collision.contacts[0].thisCollider.GetInstanceID();
        if (!ForcesData.TryGetValue(contactID, out ForceData))
        {
            return;
        }
        // A zero impulse leaves the previous values in place.
        if (collision.impulse.sqrMagnitude == 0f)
        {
            return;
        }

        // Impulse over the step gives the average force. An impulse of (0,0.2,0) with a step of
        // 0.02 gives (0,10,0).
        ForcesData[contactID].Force = collision.impulse/Time.fixedDeltaTime;
        if (collision.rigidbody)
        {
            // The sign is flipped when the other collider has a rigidbody.
            ForcesData[contactID].Force *= -1;
        }
        foreach (var contact in collision.contacts)
            IntegralC += contact.point;

        // Mean of the contact points. Contacts at (0,0,0) and (2,0,0) give (1,0,0).
        ForcesData[contactID].Position = IntegralC / contactsCount;
        _hastocleardata = true;
    }

    private void ClearData()
    {
        if (!_hastocleardata)
        {
            return;
        }
        _hastocleardata = false;
        foreach (SForceData forceData in ForcesData.Values)
        {
            // Entries are cleared in place, so readers keep the same objects.
            forceData.Force = Vector3.zero;
            forceData.Position = Vector3.zero;
        }
    }

    private void OnCollisionStay(Collision collision)
    {
        OnCollision(collision);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        foreach (SForceData forceData in ForcesData.Values)
        {
            // Normalized, so every line is one unit long whatever the force.
            Gizmos.DrawLine(forceData.Position, forceData.Position + forceData.Force.normalized);
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        OnCollision(collision);
    }
}
