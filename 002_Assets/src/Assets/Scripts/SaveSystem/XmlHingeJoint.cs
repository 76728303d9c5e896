/*
 * Saves a HingeJoint's spring, motor and limit settings, or marks the joint as destroyed when the
 * component passed in is null. DeserializeTo writes back only the spring and motor flags and
 * values.
 */
using UnityEngine;
using System.Xml.Serialization;
using Ionic.Zlib;
using System;


namespace SaveSystem {
	public class XmlHingeJoint : XmlBase {

		public bool IsDestroyed = false;
		
		public bool UseSpring;
		public bool UseMotor;
		public bool UseLimits;
		public bool AutoAnchor;
		
		
		public JointMotor Motor;
		public JointSpring Spring;	
		
		public XmlHingeJoint()
		{
		}
		
		public XmlHingeJoint(HingeJoint hingeJoint)
		{
			Serialize(hingeJoint);
		}
		
		public override void Serialize(Component component)
		{
			HingeJoint hingeJoint = (component as HingeJoint);
			
			// A destroyed Unity object compares equal to null through Unity's operator, so a joint
			// removed earlier is saved as IsDestroyed.
			IsDestroyed = hingeJoint == null;
			if(IsDestroyed) return;
			
			UseSpring						= hingeJoint.useSpring;
			UseMotor 						= hingeJoint.useMotor;
			UseLimits 						= hingeJoint.useLimits;
			Motor 							= hingeJoint.motor;
			Spring 							= hingeJoint.spring;
			AutoAnchor 						= hingeJoint.autoConfigureConnectedAnchor;
		}
		
		public override void DeserializeTo(Component component)
		{
			HingeJoint hingeJoint = component as HingeJoint;
			if(IsDestroyed)
			{
				// Object.Destroy takes effect at the end of the frame, so the assignments below
				// still reach the joint.
				UnityEngine.Object.Destroy(hingeJoint);
			}
			hingeJoint.useSpring 							= UseSpring;
			hingeJoint.useMotor 							= UseMotor;
			hingeJoint.motor 								= Motor;
			hingeJoint.spring 								= Spring;
		}
	}
}
