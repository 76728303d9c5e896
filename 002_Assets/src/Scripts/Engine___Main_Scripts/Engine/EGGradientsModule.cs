/*
 * Drives time-of-day colors from the loaded preset's gradients and lets an editor rewrite those
 * gradients. While EditMode is false, InitLogics once and MUpdate each frame sample each gradient
 * at Owner.TimeModule.TimeRampModifierUniversal and push the colors to the sun light, ambient
 * light, fog, skybox material, the GS1, GS2 and GS3 materials, the first camera's background and a
 * SunShafts effect. InitLogics also finds and caches that SunShafts. Editing goes through
 * InitializeGradients, which rebuilds gradients from built-in key tables, and
 * AssignColorToGradient, which moves the key nearest the current time onto it with a new color and
 * then clears EditMode. ResetKeysTime snaps key times to the day-phase frames, and
 * ValidateAllGradients copies each gradient's first color onto its last. The fog modifiers and the
 * nearest-key search state are fields kept across calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using DalvoDor.EGSystem;
using DalvoDor.EGSystem.Enumerations;

namespace DalvoDor.EGSystem
{
	/// <summary>
	/// Serializable, so Unity stores the SunShafts reference marked SerializeField; the other
	/// private fields are not serialized and start from their initializers.
	/// </summary>
	[Serializable]
	public class EGGradientsModule : EGModule
	{
		
		/// <summary>
		/// Working list of ten preset gradients in a fixed order; null until FillGradientsList
		/// first runs, then cleared and refilled on every call so it holds the preset's current
		/// Gradient objects.
		/// </summary>
		private List<Gradient> _gradientsList;
		/// <summary>
		/// Running minimum of the distance between a key time and the current time during the
		/// nearest-key search. It must be 1.0 when a search starts, since gradient key times lie in
		/// 0..1; both AssignColorToGradient overloads reset it to 1.0 when done.
		/// </summary>
		private float gradientKeyMinorDiff = 1.0f;
		/// <summary>
		/// Index picked by the last nearest-key search. It is never reset, so if no key comes
		/// closer than gradientKeyMinorDiff, the index from the previous call is reused.
		/// </summary>
		private int gradientSelectedKeyIndex = 0;
		
		/// <summary>
		/// Sun shafts effect whose sunColor follows the SunColor gradient; InitLogics looks it up
		/// on the first camera, and MUpdate only writes to this cached reference.
		/// </summary>
		[SerializeField]
		private SunShafts _sunShafts;
		
		/// <summary>
		/// Offsets added to fog saturation and brightness in HSVToRGB. They persist across frames
		/// and ease toward weather targets in Weather, which uses them only when
		/// FogColorExperimental is on.
		/// </summary>
		private float fogColSaturationModifier = 0.0f;
		private float fogColBrightnessModifier = 0.0f;
		
		//Constructor
		public EGGradientsModule()
		{
		}
		
		/// <summary>
		/// Registers the module's display name, id, description, type and revision with the base
		/// class; no icon is passed.
		/// </summary>
		public void OnEnable()
		{
			InitModuleInfos( "Gradients & Colors", 3, null, BuildDescription(), EGModule.ModuleType.Advanced, 1.1f );
		}
		
		
		/// <summary>
		/// Passes every argument to the base implementation with no extra work.
		/// </summary>
		public override void InitModuleInfos(string pName, int pID, Sprite pIcon, string pDescription, ModuleType mType, float ScriptRevisionNumber ){
			base.InitModuleInfos( pName, pID, pIcon, pDescription, mType, ScriptRevisionNumber );
		}
		
		//Methods		
		private string BuildDescription()
		{	StringBuilder bldr = new StringBuilder();	
			
			// The text built here becomes the module description passed in OnEnable; its last step
			// refers to ValidateAllGradients, which only changes the last color key of each
			// gradient.
			bldr.AppendLine ("This module allows to edit all the colors that are set using Gradients.\n");
			bldr.AppendLine("Workflow ( standard ):\n" );
			bldr.AppendLine("- Select a spot-in-time using the DayPhase toggles or the TimeBar");
			bldr.AppendLine("- Select the Color/Gradient to Edit");
			bldr.AppendLine("- Choose a new color by opening the Color Picker.");
			bldr.AppendLine("- Choose to Assign or Discard the changes.");
			bldr.AppendLine("- Click Validate All Gradients button.\n ( only needed if you have edited the first or last key of the Gradient ).");
			
			return bldr.ToString();	
		}
		
		public override void InitLogics( EGEngine pOwner )
		{
			base.InitLogics( pOwner );
			
			// Nothing is pushed while EditMode is true; the AssignColorToGradient overloads set it
			// back to false, which resumes the updates. CameraImageFxs(false) is the one pass that
			// differs from MUpdate, because it also finds and caches the SunShafts component.
			if( EditMode == false )
			{
				// Each pass writes its own targets and reads only the preset, the time ramp and
				// its own fields, so no pass depends on the output of another.
				CelestialBodies();
				Illumination();
				Weather();
				Sky();
				CameraImageFxs( false );
			}  
		}	
		
		/// <summary>
		/// Per-frame pass in the same order as InitLogics, but CameraImageFxs(true) only recolors
		/// the cached SunShafts instead of looking it up.
		/// </summary>
		public void MUpdate(){
			if( EditMode == false )
			{
				CelestialBodies();
				Illumination();
				Weather();
				Sky();
				CameraImageFxs( true );
			}
		}
		
		//------------------------------------
		// Methods	
		private void CelestialBodies()
		{
			if( Owner.CelestialBodiesModule.SunLight != null  )
			{
				// The sun light color is SunLightColor sampled at the current time ramp; nothing
				// is written when the sun light is null.
				Owner.CelestialBodiesModule.SunLight.color = MLoadedPreset.SunLightColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal );
			}

		}
		
		private void Illumination()
		{
			// In Skybox ambient mode Unity takes ambient lighting from the skybox, so the gradient
			// is written to ambientLight only in the other modes.
			if( RenderSettings.ambientMode != UnityEngine.Rendering.AmbientMode.Skybox )
			{
				RenderSettings.ambientLight = MLoadedPreset.AmbientSkyColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal );	
			}
			
		}
		
		private void Sky()
		{
			// A skybox material gets colors by SkyBoxMode: Experimental sets the top and horizon
			// colors, Procedural sets the tint and ground color, and any other mode sets only
			// _Tint from SkyTint. With no skybox material, Solid mode paints the first camera's
			// background instead, and only if a camera exists.
			if( RenderSettings.skybox != null )
			{		
				//Update Sky Shader Colors
				if( MLoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Experimental ){
					RenderSettings.skybox.SetColor ( "_SkyColor1", MLoadedPreset.SkyTopColor.Evaluate (Owner.TimeModule.TimeRampModifierUniversal ) );
					RenderSettings.skybox.SetColor ( "_SkyColor2", MLoadedPreset.HorizonColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal ) );
					
					if( MLoadedPreset.EGSkyBoxType == Enumerations.EGEnumerations.EGSkyBoxTypes.Advanced )
					{
					}
				}
				else if( MLoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Procedural){
					RenderSettings.skybox.SetColor( "_SkyTint", MLoadedPreset.SkyTint.Evaluate( Owner.TimeModule.TimeRampModifierUniversal ));
					RenderSettings.skybox.SetColor( "_GroundColor", MLoadedPreset.GroundTint.Evaluate( Owner.TimeModule.TimeRampModifierUniversal ));
				}
				else
				{
					RenderSettings.skybox.SetColor( "_Tint", MLoadedPreset.SkyTint.Evaluate( Owner.TimeModule.TimeRampModifierUniversal ));
				}
				
			}
			else if( MLoadedPreset.SkyBoxMode == EGPreset.SkyBoxModes.Solid && Owner.Cameras.Count > 0 )
			{
				Owner.Cameras[0].backgroundColor = MLoadedPreset.SkyTint.Evaluate( Owner.TimeModule.TimeRampModifierUniversal );
			}
			
			// GS1, GS2 and GS3 are each tinted by their own ColorMode: FollowAmbient takes
			// AmbientSkyColor, FollowSun takes SunLightColor, and any other mode leaves the
			// material untouched. A null entry skips its block.
			if( Owner.SkyModule.GS1 != null )  
			{
				// Sky runs from MUpdate, so with DebugModules on this logs every frame.
				if( Owner.Settings.DebugModules ){Debug.Log ("Gradients Module Info. GSphere 1 Color Mode: "+ Owner.SkyModule.GS1.ColorMode);}
				
				if( Owner.SkyModule.GS1.ColorMode == EGEnumerations.GSColorModes.FollowAmbient )
				{
					Owner.SkyModule.GS1.GSMaterial.SetColor( "_Tint", MLoadedPreset.AmbientSkyColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal ));					
				}
				else if( Owner.SkyModule.GS1.ColorMode == EGEnumerations.GSColorModes.FollowSun )
				{
					Owner.SkyModule.GS1.GSMaterial.SetColor( "_Tint", MLoadedPreset.SunLightColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal ));
				}
				
			}
			
			if( Owner.SkyModule.GS2 != null )  
			{
				if( Owner.Settings.DebugModules ){Debug.Log ("Gradients Module Info. GSphere 2 Color Mode: "+ Owner.SkyModule.GS2.ColorMode);}
				
				if( Owner.SkyModule.GS2.ColorMode == EGEnumerations.GSColorModes.FollowAmbient )
				{
					Owner.SkyModule.GS2.GSMaterial.SetColor( "_Tint", MLoadedPreset.AmbientSkyColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal ));
				}
				else if( Owner.SkyModule.GS2.ColorMode == EGEnumerations.GSColorModes.FollowSun )
				{
					Owner.SkyModule.GS2.GSMaterial.SetColor( "_Tint", MLoadedPreset.SunLightColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal ));
				}
			}

			if( Owner.SkyModule.GS3 != null )  
			{
				if( Owner.Settings.DebugModules ){Debug.Log ("Gradients Module Info. GSphere 3 Color Mode: "+ Owner.SkyModule.GS3.ColorMode);}
				
				if( Owner.SkyModule.GS3.ColorMode == EGEnumerations.GSColorModes.FollowAmbient )
				{
					Owner.SkyModule.GS3.GSMaterial.SetColor( "_Tint", MLoadedPreset.AmbientSkyColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal ));
				}
				else if( Owner.SkyModule.GS3.ColorMode == EGEnumerations.GSColorModes.FollowSun )
				{
					Owner.SkyModule.GS3.GSMaterial.SetColor( "_Tint", MLoadedPreset.SunLightColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal ));
				}
			}
		}
		
		private void Weather()
		{
			// Without the experimental flag, the fog color is copied straight from the gradient
			// chosen by FogColorMode. A mode other than the three listed leaves
			// RenderSettings.fogColor as it was.
			if( MLoadedPreset.FogColorExperimental == false ){
				if( MLoadedPreset.FogColorMode == EGEnumerations.FogColorModes.FogGradient )
				{
					RenderSettings.fogColor = MLoadedPreset.FogColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal );					
				}
				else if( MLoadedPreset.FogColorMode == EGEnumerations.FogColorModes.HorizonGradient)
				{
					RenderSettings.fogColor = MLoadedPreset.HorizonColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal );
				}
				else if( MLoadedPreset.FogColorMode == EGEnumerations.FogColorModes.SunLight)
				{
					RenderSettings.fogColor = MLoadedPreset.SunLightColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal );
				}
			}else{
				//HSB Experimental
				//modulate brightness and saturation by weather conditions

				if( MLoadedPreset.WeatherNow.Name != "Clear"  ){
					// Each weather name has its own target: PartlyCloudy pulls brightness toward
					// -0.001 and saturation toward 0, while Overcast and Storm pull toward the
					// preset's FogColorV and FogColorS. A non-Clear name not listed here leaves
					// both modifiers where they are.
					if( MLoadedPreset.WeatherNow.Name == "PartlyCloudy" ){
						// Lerp with t = 0.3 * deltaTime closes a small part of the gap each frame.
						// At 60 frames per second t is about 0.005, so a gap of 0.2 shrinks by
						// about 0.001 per frame, and the change depends on frame time.
						fogColBrightnessModifier = Mathf.Lerp( fogColBrightnessModifier, -0.001f, 0.3f * Time.deltaTime );
						fogColSaturationModifier = Mathf.Lerp( fogColSaturationModifier, 0.000f, 0.3f * Time.deltaTime );
					}else if( MLoadedPreset.WeatherNow.Name == "Overcast" ){
						fogColBrightnessModifier = Mathf.Lerp( fogColBrightnessModifier, MLoadedPreset.FogColorV, 0.3f * Time.deltaTime );
						fogColSaturationModifier = Mathf.Lerp( fogColSaturationModifier, MLoadedPreset.FogColorS, 0.3f * Time.deltaTime );
					}else if( MLoadedPreset.WeatherNow.Name == "Storm" ){
						fogColBrightnessModifier = Mathf.Lerp( fogColBrightnessModifier, MLoadedPreset.FogColorV, 0.3f * Time.deltaTime );
						fogColSaturationModifier = Mathf.Lerp( fogColSaturationModifier, MLoadedPreset.FogColorS, 0.3f * Time.deltaTime );
					}
				}else{
					// Clear weather eases both modifiers back toward zero at the faster rate 0.5 *
					// deltaTime, so the fog drifts back to the unmodified gradient color.
					fogColBrightnessModifier = Mathf.Lerp( fogColBrightnessModifier, 0.0f, 0.5f * Time.deltaTime );
					fogColSaturationModifier = Mathf.Lerp( fogColSaturationModifier, 0.0f, 0.5f * Time.deltaTime );
				}
				
				// The chosen gradient color goes through ConvertFogColToHSV, which applies the
				// modifiers and writes RenderSettings.fogColor; an unlisted FogColorMode writes
				// nothing.
				if( MLoadedPreset.FogColorMode == EGEnumerations.FogColorModes.FogGradient )
				{
					ConvertFogColToHSV( MLoadedPreset.FogColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal ));				
				}
				else if( MLoadedPreset.FogColorMode == EGEnumerations.FogColorModes.HorizonGradient)
				{
					ConvertFogColToHSV( MLoadedPreset.HorizonColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal ));					
				}
				else if( MLoadedPreset.FogColorMode == EGEnumerations.FogColorModes.SunLight)
				{
					ConvertFogColToHSV( MLoadedPreset.SunLightColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal ));					
				}
	
			}
		}
				
		/// <summary>
		/// With modeRuntime true, this only recolors the cached _sunShafts. With false (from
		/// InitLogics), it first fetches SunShafts from the first camera and caches it. Both paths
		/// need at least one non-null camera and SunShaftsOn.
		/// </summary>
		private void CameraImageFxs( bool modeRuntime )
		{
			
			if( modeRuntime && Owner.Cameras.Count > 0 && Owner.Cameras[0] != null )
			{
				
				//If enabled
				if( MLoadedPreset.SunShaftsOn == true )
				{
					// Relies on _sunShafts already being set, either by the init path or through
					// serialization.
					_sunShafts.sunColor = MLoadedPreset.SunColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal );
				}
								
			}
			else if( modeRuntime == false && Owner.Cameras.Count > 0 && Owner.Cameras[0] != null  )
			{
				// The GetComponent result is tested through Unity's object-to-bool conversion, so
				// the cache is replaced only when the component exists; otherwise the current
				// value is kept.
				if( MLoadedPreset.SunShaftsOn == true && Owner.Cameras[0].GetComponent<SunShafts>() ) 
				{						
					_sunShafts = Owner.Cameras[0].GetComponent<SunShafts>();
					_sunShafts.sunColor = MLoadedPreset.SunColor.Evaluate( Owner.TimeModule.TimeRampModifierUniversal );					
				}
			}

		}
		
		/// <summary>
		/// The order of these ten gradients is fixed, but callers match entries by Equals against
		/// preset fields, not by index.
		/// </summary>
		private void FillGradientsList()
		{
			if( _gradientsList == null )
			{
				_gradientsList = new List<Gradient>();
			}
			
			// Clearing before adding keeps the list at exactly ten entries however often this
			// runs.
			_gradientsList.Clear();
			//hardcoded
			_gradientsList.Add( MLoadedPreset.FogColor );
			_gradientsList.Add( MLoadedPreset.SunLightColor );
			_gradientsList.Add( MLoadedPreset.SunColor );
			_gradientsList.Add( MLoadedPreset.SkyTint );
			_gradientsList.Add( MLoadedPreset.GroundTint );
			_gradientsList.Add( MLoadedPreset.AmbientSkyColor );
			_gradientsList.Add( MLoadedPreset.AmbientEquatorColor );
			_gradientsList.Add( MLoadedPreset.AmbientGroundColor );
			_gradientsList.Add( MLoadedPreset.SkyTopColor  );
			_gradientsList.Add( MLoadedPreset.HorizonColor  );

		}
		
		//---------------------------------------------------
		public void InitializeGradients( string pFilter )
		{
			// Shared alpha keys for every gradient rebuilt below: eight fully opaque keys at the
			// same times GenerateGradientColorKeys uses, so color and alpha keys line up. Eight is
			// the most keys a Unity Gradient accepts.
			GradientAlphaKey[] tmpSharedAlphaKeys = new GradientAlphaKey[8];
			
			for( int iak = 0; iak < tmpSharedAlphaKeys.Length; iak++ )
			{
				tmpSharedAlphaKeys[iak].alpha = 1.0f;
				

				if( iak == 0 )
				{
					tmpSharedAlphaKeys[iak].time = 0.0f;
				}
				else if( iak == 1 )
				{
					tmpSharedAlphaKeys[iak].time = Owner.TimeModule.DawnTimeKeyFrame;
				}
				else if( iak == 2 )
				{
					tmpSharedAlphaKeys[iak].time = Owner.TimeModule.DayTimeKeyFrame;
				}
				else if( iak == 3 )
				{
					tmpSharedAlphaKeys[iak].time =  Owner.TimeModule.NoonTimeKeyFrame;
				}
				else if( iak == 4 )
				{
					// Two keys straddle dusk by 0.05 on each side; with DuskTimeKeyFrame at 0.75
					// they sit at 0.70 and 0.80.
					tmpSharedAlphaKeys[iak].time = Owner.TimeModule.DuskTimeKeyFrame - 0.05f;
				}
				else if( iak == 5 )
				{
					tmpSharedAlphaKeys[iak].time = Owner.TimeModule.DuskTimeKeyFrame + 0.05f;
				}
				else if( iak == 6 )
				{
					tmpSharedAlphaKeys[iak].time = Owner.TimeModule.EveningKeyFrame + 0.05f;
				}
				else if( iak == ( tmpSharedAlphaKeys.Length - 1 ) )
				{
					tmpSharedAlphaKeys[iak].time = 1.0f;
				}
			}
			
			// All rebuilds the ten preset gradients; a single name rebuilds only that one. Only
			// the six names below are handled, so any other string changes nothing.
			if( pFilter == "All" )
			{
				Owner.LoadedPreset.FogColor.SetKeys( GenerateGradientColorKeys( "Fog" ), tmpSharedAlphaKeys );
				Owner.LoadedPreset.SunLightColor.SetKeys( GenerateGradientColorKeys( "SunLightColor" ), tmpSharedAlphaKeys );
				Owner.LoadedPreset.SunColor.SetKeys( GenerateGradientColorKeys( "SunColor" ), tmpSharedAlphaKeys );
				Owner.LoadedPreset.SkyTint.SetKeys( GenerateGradientColorKeys( "SkyTint" ), tmpSharedAlphaKeys );
				Owner.LoadedPreset.GroundTint.SetKeys( GenerateGradientColorKeys( "GroundTint" ), tmpSharedAlphaKeys );
				Owner.LoadedPreset.AmbientSkyColor.SetKeys( GenerateGradientColorKeys( "AmbientSkyColor" ), tmpSharedAlphaKeys );
				Owner.LoadedPreset.AmbientEquatorColor.SetKeys( GenerateGradientColorKeys( "AmbientEquatorColor" ), tmpSharedAlphaKeys );
				Owner.LoadedPreset.AmbientGroundColor.SetKeys( GenerateGradientColorKeys( "AmbientGroundColor" ), tmpSharedAlphaKeys );
				// SkyTopColor is rebuilt from the table filed under TopColor.
				Owner.LoadedPreset.SkyTopColor.SetKeys( GenerateGradientColorKeys( "TopColor" ), tmpSharedAlphaKeys );
				Owner.LoadedPreset.HorizonColor.SetKeys( GenerateGradientColorKeys( "HorizonColor" ), tmpSharedAlphaKeys );
			}
			else if( pFilter == "Fog" )
			{
				Owner.LoadedPreset.FogColor.SetKeys( GenerateGradientColorKeys( "Fog" ), tmpSharedAlphaKeys );
			}
			else if( pFilter == "SunLightColor" )
			{
				Owner.LoadedPreset.SunLightColor.SetKeys( GenerateGradientColorKeys( "SunLightColor" ), tmpSharedAlphaKeys );
			}
			else if( pFilter == "SunColor" )
			{
				Owner.LoadedPreset.SunColor.SetKeys( GenerateGradientColorKeys( "SunColor" ), tmpSharedAlphaKeys );
			}
			else if( pFilter == "SkyTint" )
			{
				Owner.LoadedPreset.SkyTint.SetKeys( GenerateGradientColorKeys( "SkyTint" ), tmpSharedAlphaKeys );
			}
			else if( pFilter == "GroundTint" )
			{
				Owner.LoadedPreset.GroundTint.SetKeys( GenerateGradientColorKeys( "GroundTint" ), tmpSharedAlphaKeys );
			}	
			else if( pFilter == "AmbientSkyColor" )
			{
				Owner.LoadedPreset.AmbientSkyColor.SetKeys( GenerateGradientColorKeys( "AmbientSkyColor" ), tmpSharedAlphaKeys );
			}				
			
			tmpSharedAlphaKeys = null;

		}
		
		//---------------------------------------------------
		private GradientColorKey[] GenerateGradientColorKeys( string pFilter  )
		{
			// Builds eight color keys whose times follow the TimeModule day-phase frames. The
			// colors come from a fixed hex table chosen by pFilter, and any unmatched name gets a
			// uniform table.
			GradientColorKey[] tmpColKeyArray = new GradientColorKey[8];
			
			tmpColKeyArray[0].time = 0.0f;
			tmpColKeyArray[1].time = Owner.TimeModule.DawnTimeKeyFrame;
			tmpColKeyArray[2].time = Owner.TimeModule.DayTimeKeyFrame;
			tmpColKeyArray[3].time = Owner.TimeModule.NoonTimeKeyFrame;
			tmpColKeyArray[4].time = Owner.TimeModule.DuskTimeKeyFrame - 0.05f;
			tmpColKeyArray[5].time = Owner.TimeModule.DuskTimeKeyFrame + 0.05f;
			tmpColKeyArray[6].time = Owner.TimeModule.EveningKeyFrame + 0.05f;
			tmpColKeyArray[7].time = 1.0f;

			
			// Gradient alpha comes from the alpha keys, so the alpha digits in these strings do
			// not change the alpha of evaluated colors.
			if( pFilter == "Fog" )
			{
				tmpColKeyArray[0].color = hexToColor ( "18202D00" );
				tmpColKeyArray[1].color = hexToColor ( "515A5600");
				tmpColKeyArray[2].color = hexToColor ( "70828500" );
				tmpColKeyArray[3].color = hexToColor ( "D2C7A600" );
				tmpColKeyArray[4].color = hexToColor ( "87713900" );
				tmpColKeyArray[5].color = hexToColor ( "634F2500" );
				tmpColKeyArray[6].color = hexToColor ( "171F2D00" );
				tmpColKeyArray[7].color = hexToColor ( "18202D00");
				
			}
			else if( pFilter == "SunLightColor" )
			{
				tmpColKeyArray[0].color = hexToColor ( "18130D00" );
				tmpColKeyArray[1].color = hexToColor ( "FBD87D" );
				tmpColKeyArray[2].color = hexToColor ( "EAD0B6FF" );
				tmpColKeyArray[3].color = hexToColor ( "EAD0B6FF" );
				tmpColKeyArray[4].color = hexToColor ( "E6A05B00" );
				tmpColKeyArray[5].color = hexToColor ( "E1B34E00" );
				tmpColKeyArray[6].color = hexToColor ( "596881FF" );
				tmpColKeyArray[7].color = hexToColor ( "18130D00");				
				
			}			
			else if( pFilter == "SunColor" )
			{
				tmpColKeyArray[0].color = hexToColor ( "18130D00" );
				tmpColKeyArray[1].color = hexToColor ( "FBD87D" );
				tmpColKeyArray[2].color = hexToColor ( "EAD0B6FF" );
				tmpColKeyArray[3].color = hexToColor ( "EAD0B6FF" );
				tmpColKeyArray[4].color = hexToColor ( "E6A05B00" );
				tmpColKeyArray[5].color = hexToColor ( "FF8A00FF" );
				tmpColKeyArray[6].color = hexToColor ( "596881FF" );
				tmpColKeyArray[7].color = hexToColor ( "18130D00");				
				
			}
			else if( pFilter == "SkyTint" )
			{
				tmpColKeyArray[0].color = hexToColor ( "627CC5" );
				tmpColKeyArray[1].color = hexToColor ( "818181FF" );
				tmpColKeyArray[2].color = hexToColor ( "818181FF" );
				tmpColKeyArray[3].color = hexToColor ( "5597B2" );
				tmpColKeyArray[4].color = hexToColor ( "818181FF" );
				tmpColKeyArray[5].color = hexToColor ( "818181FF" );
				tmpColKeyArray[6].color = hexToColor ( "818181FF" );
				tmpColKeyArray[7].color = hexToColor ( "627CC5");
				
			}		
			else if( pFilter == "GroundTint" )
			{
				tmpColKeyArray[0].color = hexToColor ( "615131" );
				tmpColKeyArray[1].color = hexToColor ( "615131" );
				tmpColKeyArray[2].color = hexToColor ( "615131" );
				tmpColKeyArray[3].color = hexToColor ( "615131" );
				tmpColKeyArray[4].color = hexToColor ( "615131" );
				tmpColKeyArray[5].color = hexToColor ( "615131" );
				tmpColKeyArray[6].color = hexToColor ( "615131" );
				tmpColKeyArray[7].color = hexToColor ( "615131");
				
			}
			else if( pFilter == "AmbientSkyColor" )
			{
				tmpColKeyArray[0].color = hexToColor ( "171E29" );
				tmpColKeyArray[1].color = hexToColor ( "171E29" );
				tmpColKeyArray[2].color = hexToColor ( "171E29FF" );
				tmpColKeyArray[3].color = hexToColor ( "EADDD000" );
				tmpColKeyArray[4].color = hexToColor ( "E6A05B00" );
				tmpColKeyArray[5].color = hexToColor ( "E1B34E00" );
				tmpColKeyArray[6].color = hexToColor ( "171E29" );
				tmpColKeyArray[7].color = hexToColor ( "171E29");
				
			}
			else if( pFilter == "TopColor" )
			{
				tmpColKeyArray[0].color = hexToColor ( "111C20" );
				tmpColKeyArray[1].color = hexToColor ( "658898" );
				tmpColKeyArray[2].color = hexToColor ( "337597" );
				tmpColKeyArray[3].color = hexToColor ( "3A5C70" );
				tmpColKeyArray[4].color = hexToColor ( "3B6B85" );
				tmpColKeyArray[5].color = hexToColor ( "6A8696" );
				tmpColKeyArray[6].color = hexToColor ( "2A5361" );
				tmpColKeyArray[7].color = hexToColor ( "111C20");
			}		
			
			else if( pFilter == "HorizonColor" )
			{
				tmpColKeyArray[0].color = hexToColor ( "292E4CFF" );
				tmpColKeyArray[1].color = hexToColor ( "D3BAD8FF" );
				tmpColKeyArray[2].color = hexToColor ( "BFACAE" );
				tmpColKeyArray[3].color = hexToColor ( "B9A996" );
				tmpColKeyArray[4].color = hexToColor ( "92775B" );
				tmpColKeyArray[5].color = hexToColor ( "A78155" );
				tmpColKeyArray[6].color = hexToColor ( "7D6F92" );
				tmpColKeyArray[7].color = hexToColor ( "292E4CFF");

			}	
			else
			{
				// Any name not matched above, including a misspelled one, falls through to this
				// uniform table.
				tmpColKeyArray[0].color = hexToColor ( "818181FF" );
				tmpColKeyArray[1].color = hexToColor ( "818181FF" );
				tmpColKeyArray[2].color = hexToColor ( "818181FF" );
				tmpColKeyArray[3].color = hexToColor ( "818181FF" );
				tmpColKeyArray[4].color = hexToColor ( "818181FF" );
				tmpColKeyArray[5].color = hexToColor ( "818181FF" );
				tmpColKeyArray[6].color = hexToColor ( "818181FF" );
				tmpColKeyArray[7].color = hexToColor ( "818181FF");

			}
			
			
			return tmpColKeyArray;
		}

		//Hex Color Utils
		private Color hexToColor(string hex)
		{
		    // Both prefixes are stripped, so "#RRGGBB", "0xRRGGBB" and "RRGGBB" parse the same
		    // way.
		    hex = hex.Replace ("0x", "");//in case the string is formatted 0xFFFFFF
		    hex = hex.Replace ("#", "");//in case the string is formatted #FFFFFF
		    byte ca = byte.MaxValue, a = byte.MaxValue, r = byte.MaxValue, g = byte.MaxValue, b = byte.MaxValue;
		    // r, g and b always come from the first six characters; a shorter string makes
		    // Substring throw, and non-hex characters make byte.Parse throw.
		    r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		    g = byte.Parse (hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		    b = byte.Parse (hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
		    // Alpha is read only when exactly eight characters remain. Any other length keeps ca
		    // at 255, so a six-digit string is fully opaque.
		    if(hex.Length == 8)
		    {
		      ca = byte.Parse(hex.Substring(6,2), System.Globalization.NumberStyles.HexNumber); 
		    }
		    // Color32 holds bytes 0..255 and converts to Color by dividing each by 255.
		    return new Color32(r,g,b,ca);
		}
		
		/// <summary>
		/// Splits the color into hue, saturation and value, then rebuilds it through HSVToRGB so
		/// the weather modifiers are added before it becomes the fog color.
		/// </summary>
		public void ConvertFogColToHSV( Color pCol )
		{
			float tmpHueFog  = 0;
			float tmpSatFog  = 0;
			float tmpSBFog   = 0;
			Color.RGBToHSV (pCol, out tmpHueFog, out tmpSatFog, out tmpSBFog ); 
			RenderSettings.fogColor = HSVToRGB(tmpHueFog, tmpSatFog, tmpSBFog, true);

		}  
		
		public Color HSVToRGB( float pH, float pS, float pV, bool pHdr )
		{
			// The modifiers are added and the result is clamped only at zero. For example, S 0.4
			// with a modifier of -0.5 gives -0.1, which becomes 0 (grey). There is no upper clamp
			// here.
			pS = pS + fogColSaturationModifier;
			if( pS <= 0.0f){
				pS = 0.0f;
			}
			
			pV = pV + fogColBrightnessModifier;
			if( pV <= 0.0f){
				pV = 0.0f;
			}
			
			// With pHdr true, Color.HSVToRGB does not clamp components to 1, so a V above 1 gives
			// an HDR color.
			Color retCol = Color.HSVToRGB( pH, pS, pV, pHdr );
			return retCol;
		}

		/// <summary>
		/// Moves the key times of the FogColor, SunLightColor, SkyTint, GroundTint and
		/// AmbientSkyColor gradients onto the day-phase frames, keeping their colors and forcing
		/// every alpha to 1. List entries that match none of these five branches are not written.
		/// </summary>
		public void ResetKeysTime()
		{
			FillGradientsList();
			GradientColorKey[] tmpGColorKeys;
			GradientAlphaKey[] tmpGAlphaKeys;
			
			for( int ig = 0; ig < _gradientsList.Count; ig++ )
			{
				// Fresh arrays for each gradient. Entries beyond a gradient's own key count keep
				// default values (time 0, black), and a gradient with more than eight keys makes
				// CopyTo throw.
				tmpGColorKeys = new GradientColorKey[8];
				tmpGAlphaKeys = new GradientAlphaKey[8];
				
				if( _gradientsList[ig].Equals( Owner.LoadedPreset.FogColor ))
				{
					Owner.LoadedPreset.FogColor.colorKeys.CopyTo( tmpGColorKeys, 0 );
					Owner.LoadedPreset.FogColor.alphaKeys.CopyTo( tmpGAlphaKeys, 0 );
				}
				else if( _gradientsList[ig].Equals( Owner.LoadedPreset.SunLightColor ))
				{
					Owner.LoadedPreset.SunLightColor.colorKeys.CopyTo( tmpGColorKeys, 0 );
					Owner.LoadedPreset.SunLightColor.alphaKeys.CopyTo( tmpGAlphaKeys, 0 );
				}
				else if( _gradientsList[ig].Equals( Owner.LoadedPreset.SkyTint ))
				{
					Owner.LoadedPreset.SkyTint.colorKeys.CopyTo( tmpGColorKeys, 0 );
					Owner.LoadedPreset.SkyTint.alphaKeys.CopyTo( tmpGAlphaKeys, 0 );
				}
				else if( _gradientsList[ig].Equals( Owner.LoadedPreset.GroundTint ))
				{
					Owner.LoadedPreset.GroundTint.colorKeys.CopyTo( tmpGColorKeys, 0 );
					Owner.LoadedPreset.GroundTint.alphaKeys.CopyTo( tmpGAlphaKeys, 0 );
				}
				else if( _gradientsList[ig].Equals( Owner.LoadedPreset.AmbientSkyColor ))
				{
					Owner.LoadedPreset.AmbientSkyColor.colorKeys.CopyTo( tmpGColorKeys, 0 );
					Owner.LoadedPreset.AmbientSkyColor.alphaKeys.CopyTo( tmpGAlphaKeys, 0 );
				}				
				
				// Both arrays get the same time at each index, so color and alpha keys stay
				// aligned. The ref locals alias the array elements, so the chained assignment
				// updates the stored structs rather than copies.
				for( int iak = 0; iak < tmpGAlphaKeys.Length; iak++ )
				{
					tmpGAlphaKeys[iak].alpha = 1.0f;
					
					
					if( iak == 0 )
					{
						tmpGColorKeys[iak].time = 0.0f;
						tmpGAlphaKeys[iak].time = tmpGColorKeys[iak].time;
					}
					else if( iak == 1 )
					{
						ref GradientColorKey ts1 = ref tmpGColorKeys[iak];
						ref GradientAlphaKey ts2 = ref tmpGAlphaKeys[iak];
						
						ts1.time = ts2.time = Owner.TimeModule.DawnTimeKeyFrame;
					}
					else if( iak == 2 )
					{
						ref GradientColorKey ts3 = ref tmpGColorKeys[iak];
						ref GradientAlphaKey ts4 = ref tmpGAlphaKeys[iak];

						ts3.time = ts4.time = Owner.TimeModule.DayTimeKeyFrame;
					}
					else if( iak == 3 )
					{
						ref GradientColorKey ts5 = ref tmpGColorKeys[iak];
						ref GradientAlphaKey ts6 = ref tmpGAlphaKeys[iak];
						
						ts5.time = ts6.time = Owner.TimeModule.NoonTimeKeyFrame;
					}
					else if( iak == 4 )
					{
						ref GradientColorKey ts7 = ref tmpGColorKeys[iak];
						ref GradientAlphaKey ts8 = ref tmpGAlphaKeys[iak];
						
						ts7.time = ts8.time = Owner.TimeModule.DuskTimeKeyFrame - 0.05f;
					}
					else if( iak == 5 )
					{
						ref GradientColorKey ts9 = ref tmpGColorKeys[iak];
						ref GradientAlphaKey ts10 = ref tmpGAlphaKeys[iak];
						
						ts9.time = ts10.time = Owner.TimeModule.DuskTimeKeyFrame;
					}
					else if( iak == 6 )
					{
						ref GradientColorKey ts11 = ref tmpGColorKeys[iak];
						ref GradientAlphaKey ts12 = ref tmpGAlphaKeys[iak];
						
						ts11.time = ts12.time = Owner.TimeModule.EveningKeyFrame;
					}						
					else if( iak == ( tmpGAlphaKeys.Length - 1 ) )
					{
						tmpGColorKeys[iak].time = 1.0f;
						tmpGAlphaKeys[iak].time = 1.0f;
					}
				}
				
				if( _gradientsList[ig].Equals( Owner.LoadedPreset.FogColor ))
				{
					Owner.LoadedPreset.FogColor.SetKeys( tmpGColorKeys, tmpGAlphaKeys );
				}
				else if( _gradientsList[ig].Equals( Owner.LoadedPreset.SunLightColor ))
				{
					Owner.LoadedPreset.SunLightColor.SetKeys( tmpGColorKeys, tmpGAlphaKeys );
				}
				else if( _gradientsList[ig].Equals( Owner.LoadedPreset.SkyTint ))
				{
					Owner.LoadedPreset.SkyTint.SetKeys( tmpGColorKeys, tmpGAlphaKeys );
				}
				else if( _gradientsList[ig].Equals( Owner.LoadedPreset.GroundTint ))
				{
					Owner.LoadedPreset.GroundTint.SetKeys( tmpGColorKeys, tmpGAlphaKeys );
				}
				else if( _gradientsList[ig].Equals( Owner.LoadedPreset.AmbientSkyColor ))
				{
					Owner.LoadedPreset.AmbientSkyColor.SetKeys( tmpGColorKeys, tmpGAlphaKeys );
				}
				
				tmpGColorKeys = null;
				tmpGAlphaKeys = null;
				
				// This sits inside the loop, so it logs once per gradient in the list.
				Debug.Log ( "Gradients KEyTimes adjust ended.");
			}

		}
		
		//We hardcode to improve performance
		public void AssignColorToGradient( string pGradientName, Color pColor )
		{
			// Recolors the named gradient's key nearest to the current time and moves that key
			// onto the current time. These names differ from the InitializeGradients filters
			// (SunLight, AmbientSky). An unknown name writes no gradient, but EditMode is still
			// cleared.
			GradientColorKey[] tmpKeyColor = new GradientColorKey[8];
			GradientAlphaKey[] tmpKeyAlpha = new GradientAlphaKey[8];
			
			switch( pGradientName )
			{
				case "Fog":
					Owner.LoadedPreset.FogColor.colorKeys.CopyTo( tmpKeyColor, 0 );
					Owner.LoadedPreset.FogColor.alphaKeys.CopyTo( tmpKeyAlpha, 0 );
					break;
				case "SunLight":
					Owner.LoadedPreset.SunLightColor.colorKeys.CopyTo( tmpKeyColor, 0 );
					Owner.LoadedPreset.SunLightColor.alphaKeys.CopyTo( tmpKeyAlpha, 0 );
					break;
				case "SkyTint":
					Owner.LoadedPreset.SkyTint.colorKeys.CopyTo( tmpKeyColor, 0 );
					Owner.LoadedPreset.SkyTint.alphaKeys.CopyTo( tmpKeyAlpha, 0 );
					break;
				case "GroundTint":
					Owner.LoadedPreset.GroundTint.colorKeys.CopyTo( tmpKeyColor, 0 );
					Owner.LoadedPreset.GroundTint.alphaKeys.CopyTo( tmpKeyAlpha, 0 );
					break;
				case "AmbientSky":
					Owner.LoadedPreset.AmbientSkyColor.colorKeys.CopyTo( tmpKeyColor, 0 );
					Owner.LoadedPreset.AmbientSkyColor.alphaKeys.CopyTo( tmpKeyAlpha, 0 );
					break;
				case "SkyTopColor":
					Owner.LoadedPreset.SkyTopColor.colorKeys.CopyTo( tmpKeyColor, 0 );
					Owner.LoadedPreset.SkyTopColor.alphaKeys.CopyTo( tmpKeyAlpha, 0 );
					break;
				case "HorizonColor":
					Owner.LoadedPreset.HorizonColor.colorKeys.CopyTo( tmpKeyColor, 0 );
					Owner.LoadedPreset.HorizonColor.alphaKeys.CopyTo( tmpKeyAlpha, 0 );
					break;
			}
			
			// Linear nearest-key search: each key's absolute distance to the current time is
			// compared with the running minimum, and a strict < keeps the earliest key on ties.
			// For example, key times 0, 0.25, 0.30 and 0.50 with time 0.28 give distances 0.28,
			// 0.03, 0.02 and 0.22, so index 2 wins.
			for( int ki = 0; ki < tmpKeyColor.Length; ki++ )
			{
				float tDiffRead = 0.0f;
				
				Debug.Log ("TimeRampModifierUniversal: "+ Owner.TimeModule.TimeRampModifierUniversal );
				Debug.Log ("Gradient Color KeyTime " +ki+ " "+ tmpKeyColor[ki].time);
				
				if( tmpKeyColor[ki].time > Owner.TimeModule.TimeRampModifierUniversal )
				{
					tDiffRead = tmpKeyColor[ki].time - Owner.TimeModule.TimeRampModifierUniversal;
					Debug.Log ("Relative Diff = KeyTime - TimeRampModifer : "+ tDiffRead );
				}
				else if( tmpKeyColor[ki].time < Owner.TimeModule.TimeRampModifierUniversal )
				{
					tDiffRead = Owner.TimeModule.TimeRampModifierUniversal - tmpKeyColor[ki].time;
					Debug.Log ("Relative Diff = TimeRampModifer -  KeyTime : "+ tDiffRead );
				}

				// A key exactly at the current time leaves tDiffRead at 0, which beats any
				// positive minimum.
				if( tDiffRead < gradientKeyMinorDiff )
				{
					gradientKeyMinorDiff = tDiffRead;
					gradientSelectedKeyIndex = ki;
					Debug.Log ("Selected KeyID : "+ gradientSelectedKeyIndex);
				}
			}
			
			// The chosen key takes the new color and moves onto the current time, and its alpha
			// key follows at full opacity, so the edited color is reached exactly at this moment
			// of the day.
			tmpKeyColor[ gradientSelectedKeyIndex ].color = pColor;
			tmpKeyColor[ gradientSelectedKeyIndex ].time = Owner.TimeModule.TimeRampModifierUniversal;
			
			tmpKeyAlpha[ gradientSelectedKeyIndex ].alpha = 1.0f;
			tmpKeyAlpha[ gradientSelectedKeyIndex ].time = tmpKeyColor[ gradientSelectedKeyIndex ].time;
			
			switch( pGradientName )
			{
				case "Fog":
					Owner.LoadedPreset.FogColor.SetKeys( tmpKeyColor, tmpKeyAlpha );
					break;
				case "SunLight":
					Owner.LoadedPreset.SunLightColor.SetKeys( tmpKeyColor, tmpKeyAlpha );
					break;
				case "SkyTint":
					Owner.LoadedPreset.SkyTint.SetKeys( tmpKeyColor, tmpKeyAlpha );
					break;
				case "GroundTint":
					Owner.LoadedPreset.GroundTint.SetKeys( tmpKeyColor, tmpKeyAlpha );
					break;
				case "AmbientSky":
					Owner.LoadedPreset.AmbientSkyColor.SetKeys( tmpKeyColor, tmpKeyAlpha );
					break;
				case "SkyTopColor":
					Owner.LoadedPreset.SkyTopColor.SetKeys( tmpKeyColor, tmpKeyAlpha );
					break;
				case "HorizonColor":
					Owner.LoadedPreset.HorizonColor.SetKeys( tmpKeyColor, tmpKeyAlpha );
					break;
			}
			
			// The reset lets the next search start from 1.0. Clearing EditMode lets InitLogics and
			// MUpdate push colors again.
			gradientKeyMinorDiff = 1.0f;
			tmpKeyColor = null;
			tmpKeyAlpha = null;
			EditMode = false;
		}

		
		/// <summary>
		/// Same edit as the string overload, but the target is found by Equals among the ten
		/// gradients from FillGradientsList, so SunColor and the ambient equator and ground
		/// gradients are covered too. If nothing matches, no keys are set. Debug output appears
		/// only with DebugModules on.
		/// </summary>
		public void AssignColorToGradient( Gradient pGradient, Color pColor )
		{
			FillGradientsList();
			
			GradientColorKey[] tmpColorKeys = new GradientColorKey[8];
			GradientAlphaKey[] tmpAlphaKeys = new GradientAlphaKey[8];
			
			// If several list entries match, the keys of the last one are those copied.
			foreach( Gradient tmpG in GradientsList )
			{
				if( tmpG.Equals( pGradient ) )
				{
					Debug.Log ("Gradient Match Found!");
					tmpG.colorKeys.CopyTo( tmpColorKeys, 0 );
					tmpG.alphaKeys.CopyTo( tmpAlphaKeys, 0 );
				}
			}
			
			for( int ki = 0; ki < tmpColorKeys.Length; ki++ )
			{
				float tDiffRead = 0.0f;
				
				if( Owner.Settings.DebugModules )
				{
					Debug.Log ("TimeRampModifierUniversal: "+ Owner.TimeModule.TimeRampModifierUniversal );
					Debug.Log ("Gradient Color KeyTime " +ki+ " "+ tmpColorKeys[ki].time );
				}
				
				if( tmpColorKeys[ki].time > Owner.TimeModule.TimeRampModifierUniversal )
				{
					tDiffRead = tmpColorKeys[ki].time - Owner.TimeModule.TimeRampModifierUniversal;
					
					if( Owner.Settings.DebugModules)
					{
						Debug.Log ("Relative Diff = KeyTime - TimeRampModifer : "+ tDiffRead );
					}
				}
				else if( tmpColorKeys[ki].time < Owner.TimeModule.TimeRampModifierUniversal )
				{
					tDiffRead = Owner.TimeModule.TimeRampModifierUniversal - tmpColorKeys[ki].time;
					
					if( Owner.Settings.DebugModules )
					{
						Debug.Log ("Relative Diff = TimeRampModifer -  KeyTime : "+ tDiffRead );
					}
				}

				if( tDiffRead < gradientKeyMinorDiff )
				{
					gradientKeyMinorDiff = tDiffRead;
					gradientSelectedKeyIndex = ki;
					
					if( Owner.Settings.DebugModules )
					{
						Debug.Log ("Selected Gradient KeyID : "+ gradientSelectedKeyIndex);
					}
				}
			}
			
			tmpColorKeys[ gradientSelectedKeyIndex ].color = pColor;
			tmpColorKeys[ gradientSelectedKeyIndex ].time = Owner.TimeModule.TimeRampModifierUniversal;		
			tmpAlphaKeys[ gradientSelectedKeyIndex ].alpha = 1.0f;
			tmpAlphaKeys[ gradientSelectedKeyIndex ].time = tmpColorKeys[ gradientSelectedKeyIndex ].time;
			
			// Every matching entry receives the edited keys.
			foreach( Gradient tmpG in GradientsList )
			{
				if( tmpG.Equals( pGradient ) )
				{
					if( Owner.Settings.DebugModules )
					{
						Debug.Log ("Gradient Match Found! Setting Keys...");
					}
					tmpG.SetKeys( tmpColorKeys, tmpAlphaKeys);
				}
			}
			
			gradientKeyMinorDiff = 1.0f;
			tmpColorKeys = null;
			tmpAlphaKeys = null;
			EditMode = false;
		}

		/// <summary>
		/// Closes each gradient's loop by copying its first color key's color onto its last key, so
		/// evaluating at 1 gives the same color as at 0. Key times and alpha keys are kept. It
		/// works on every public Gradient field of the preset, found by reflection.
		/// </summary>
		public void ValidateAllGradients()
		{
			System.Reflection.FieldInfo[] loadedPresetFields = MLoadedPreset.GetType().GetFields();
			GradientColorKey[] tmpColorKeys;
			GradientAlphaKey[] tmpAlphaKeys;
			
			Color tColStart = new Color( 0, 0, 0, 255 );
			
			if( loadedPresetFields != null )
			{
				
				foreach( System.Reflection.FieldInfo tFieldInfo in loadedPresetFields )
				{
					if( tFieldInfo.FieldType.Name == "Gradient" )
					{
						Gradient tmpGradient = ( Gradient )tFieldInfo.GetValue( MLoadedPreset );
						
						tmpColorKeys = new GradientColorKey[ tmpGradient.colorKeys.Length ];
						tmpAlphaKeys = new GradientAlphaKey[ tmpGradient.alphaKeys.Length ];
						
						tmpGradient.colorKeys.CopyTo( tmpColorKeys, 0 );
						tmpGradient.alphaKeys.CopyTo( tmpAlphaKeys, 0 );
						
						// For example, keys colored A, B and C become A, B and A. A single-key
						// gradient is unchanged, because index 0 is both first and last and the
						// first branch wins.
						for( int i = 0; i < tmpColorKeys.Length; i++ )
						{
							if( i == 0 )
							{
								Debug.Log ("First ColorKey: "+ tmpColorKeys[i].color);
								tColStart = tmpColorKeys[i].color;
							}
							else if( i == ( tmpColorKeys.Length - 1 ) )
							{
								tmpColorKeys[i].color = tColStart;
							}
						}
						
						tmpGradient.SetKeys( tmpColorKeys, tmpAlphaKeys );
						// Gradient is a class, so SetKeys has already changed the preset's own
						// object; SetValue stores that same reference back.
						tFieldInfo.SetValue( MLoadedPreset, tmpGradient );
					}
				}
			}
			
		}
		
		/// <summary>
		/// Exposes the list built by FillGradientsList; it is null until that has run once.
		/// </summary>
		public List<Gradient> GradientsList
		{
			get
			{
				return _gradientsList;
			}
		}
		
	}

}
