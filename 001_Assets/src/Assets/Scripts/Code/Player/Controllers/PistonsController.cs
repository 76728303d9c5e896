 /*
  * Each frame while enabled, forwards Update to every Piston in the inspector-assigned array.
  */
 using UnityEngine;
 using System;
 using System.Timers;
 using SaveSystem;

 [System.Serializable]
 public class PistonsController : Controller
 {

     public Piston[] Pistons;

     public override void Update()
     {
         if (!Enabled)
         {
             return;
         }

         foreach (var p in Pistons)
         {
             p.Update();
         }
     }
 }
