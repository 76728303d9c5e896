using System;
using System.Collections.Generic;
using UnityEngine;

namespace AmplifyTexture
{
	[Serializable]
	public sealed class PhysicalTable
	{
		public class AssetTable
		{
			internal VirtualTextureBase asset;
			internal int size;
			internal int maxLevel;
			internal List<uint[]> mipAddr;
		}

		// runtime component
		AmplifyTextureCameraBase m_runtime;

		int m_maxMipCount;
		AssetTable[] m_tables;

		int m_width;
		int m_height;

		RenderTexture m_renderTex;
		RenderTexture m_renderTexClone;
		Texture2D m_dummyTex;
		Material m_fillMat;
		Material m_blitMat;

		Vector4 m_addressRange;
		bool m_singleMode;

		public RenderTexture RenderTex { get { return m_renderTex; } }
		public Vector4 AddressRange { get { return m_addressRange; } }

		public bool SingleMode{ get { return m_singleMode; } }

		internal PhysicalTable(VirtualTextureBase[] assets, AmplifyTextureCameraBase runtime)
		{
			m_runtime = runtime;
			m_maxMipCount = 0;
			m_tables = new AssetTable[assets.Length];
			for( int i = 0; i < assets.Length; i++)
			{
				var table = m_tables[ i] = new AssetTable();

				table.asset = assets[ i];
				table.maxLevel = table.asset.MipCount - 1;
				table.size = table.asset.PageTableSize;
				table.mipAddr = new List<uint[]>(table.asset.MipCount);

				// root level does not need table, no indirection
				for( int j = 0; j < table.asset.MipCount; j++)
				{
					int lsize = table.size >> j;

					uint[] mipAddrL = null;
					
					if( j > 0)
					{
						var mipTable = new uint[lsize * lsize];
						for( int k = 0; k < mipTable.Length; k++)
						{
							mipTable[ k] = PhysAddr.Pack( 0, 0, table.maxLevel);
						}
						mipAddrL = mipTable;
					}
					table.mipAddr.Add( mipAddrL);
				}
				
				m_maxMipCount = Mathf.Max( m_maxMipCount, table.asset.MipCount);
			}

			m_singleMode = assets.Length == 1;
			
			m_width = AmplifyTextureManagerBase.Instance.PageTablePacker.Width * ( m_singleMode ? 2 : 1);
			m_height = AmplifyTextureManagerBase.Instance.PageTablePacker.Height;

			bool badGraphics = SystemInfo.graphicsDeviceVendor.StartsWith( "Intel");
			bool halfModeOK = SystemInfo.SupportsRenderTextureFormat( RenderTextureFormat.RGB565) && !badGraphics;
			bool popUpCache = runtime.CacheHeight / assets[ 0].PageSize > 31;

			RenderTextureFormat nativeFormat;
			TextureFormat editorFormat;
			if( !popUpCache && halfModeOK)
			{
				m_addressRange = new Vector4( 31.0f, 63.0f, 31.0f, 1.0f);
				nativeFormat = RenderTextureFormat.RGB565;
				editorFormat = TextureFormat.RGB565;
			}
			else
			{
				m_addressRange = new Vector4( 255.0f, 255.0f, 255.0f, 1.0f);
				nativeFormat = RenderTextureFormat.ARGB32;
				editorFormat = TextureFormat.ARGB32;

			}

			
			m_renderTex = new RenderTexture( m_width, m_height, 0, nativeFormat, RenderTextureReadWrite.Linear);
			m_renderTex.name = "AT-Table";
			m_renderTex.useMipMap = m_singleMode ? false : true;
			m_renderTex.autoGenerateMips = false;
			m_renderTex.isPowerOfTwo = true;
			m_renderTex.anisoLevel = 0;
			m_renderTex.hideFlags = HideFlags.DontSave;
			m_renderTex.filterMode = FilterMode.Point;
			m_renderTex.wrapMode = TextureWrapMode.Clamp;
			m_renderTex.Create();
			
			m_renderTexClone = new RenderTexture( m_width, m_height, 0, nativeFormat, RenderTextureReadWrite.Linear);
			m_renderTexClone.name = "AT-Table-Clone";
			m_renderTexClone.useMipMap = m_singleMode ? false : true;
			m_renderTexClone.autoGenerateMips = false;
			m_renderTexClone.isPowerOfTwo = true;
			m_renderTexClone.anisoLevel = 0;
			m_renderTexClone.hideFlags = HideFlags.DontSave;
			m_renderTexClone.filterMode = FilterMode.Point;
			m_renderTexClone.wrapMode = TextureWrapMode.Clamp;
			m_renderTexClone.Create();

			m_dummyTex = new Texture2D( 1, 1, editorFormat, false, true){hideFlags = HideFlags.DontSave};
			m_dummyTex.name = "AT-Table-Dummy";
			m_dummyTex.wrapMode = TextureWrapMode.Clamp;
			m_dummyTex.SetPixel(0, 0, new Color(0.0f, 0.0f, 1.0f, 0.0f));
			m_dummyTex.Apply();

			// filling material
			m_fillMat = new Material( Shader.Find( "Hidden/Amplify Texture/FillTable")){hideFlags = HideFlags.HideAndDontSave};
			m_blitMat = new Material( Shader.Find( "Hidden/Amplify Texture/BlitRect")){hideFlags = HideFlags.HideAndDontSave};

			Clear();
		}

		internal void Destroy()
		{
			if( m_renderTex != null)
			{
				RenderTexture.active = null;
				if( Application.isEditor)
					GameObject.DestroyImmediate( m_renderTex);
				else
					GameObject.Destroy( m_renderTex);
				m_renderTex = null;
			}

			if( m_renderTexClone != null)
			{
				RenderTexture.active = null;
				if( Application.isEditor)
					GameObject.DestroyImmediate( m_renderTexClone);
				else
					GameObject.Destroy( m_renderTexClone);
				m_renderTexClone = null;
			}

			if( m_dummyTex != null)
			{
				GameObject.DestroyImmediate( m_dummyTex);
				m_dummyTex = null;
			}
			
			if( m_fillMat != null)
			{
				GameObject.DestroyImmediate( m_fillMat);
				m_fillMat = null;
			}

			if( m_blitMat != null)
			{
				GameObject.DestroyImmediate( m_blitMat);
				m_blitMat = null;
			}
		}

		internal void Clear()
		{
			Color clearCol = new Color( 0.0f, 0.0f, 1.0f, 0.0f);

			int mipCount = m_singleMode ? 1 : m_maxMipCount;
			for( int i = 0; i < mipCount; i++)
			{
				m_runtime.AFRQueue.IssueClear( m_renderTex, i, false, true, clearCol, 0.0f);

				// clear both buffers
				m_runtime.AFRQueue.IssueClear( m_renderTexClone, i, false, true, clearCol, 0.0f);
			}
		}

		internal bool LostData()
		{
			// do we have the render textures
			if( m_renderTex != null && !m_renderTex.IsCreated())
				return true;

			if( m_renderTexClone != null && !m_renderTexClone.IsCreated())
				return true;

			return false;
		}

		internal void AddPage( Page page)
		{
			// select the new mip level
			AssetTable table = m_tables[ page.asset];

			// we can only cover around 256 pixels with a 8 bit table
			Rect rect = new Rect();
			Vector4 addr = new Vector4();

			addr.Set( page.physicalAddress.y, page.physicalAddress.x, page.mip, page.mip);

			int vx = page.x;
			int vy = page.y;
			int vmip = page.mip;
			uint pagePackedAddr = PhysAddr.Pack( page.physicalAddress.x, page.physicalAddress.y, page.mip);

			for( int i = vmip; i >= 0; i--)
			{
				int tmip = vmip - i;
				int tsize = 1 << tmip;
				int tx = vx << tmip;
				int ty = vy << tmip;

				// set backward
				rect.Set( tx, ty, tsize, tsize); // x, y, width, height

				m_runtime.AFRQueue.IssueTableFill( m_fillMat, m_renderTex, m_renderTexClone, 
					m_singleMode, rect, addr, table, i, 0);

				if( i > 0)
				{
					// we can update the parent physical address if this page has more mips
					int mipSize = table.size >> i;
					int ex = tx + tsize;
					int ey = ty + tsize;
					// put adress to the current page
					int textureAddress = tx + ty * mipSize;

					int textureJustify = mipSize - ex + tx;

					// not pretty but it's for speed
					uint[] mipAddrCurrent = table.mipAddr[ i];
					for( int yy = ty; yy < ey; yy++)
					{
						for( int xx = tx; xx < ex; xx++)
						{
							if( vmip <= ( mipAddrCurrent[ textureAddress] & 255u))
								mipAddrCurrent[ textureAddress] = pagePackedAddr;

							textureAddress++;
						}
						textureAddress += textureJustify;
					}
				}
			}
		}

		internal void RemovePage( Page page)
		{
			// select the new mip level
			AssetTable table = m_tables[ page.asset];
			
			// we can only cover around 256 pixels with a 8 bit table
			Rect rect = new Rect();
			Vector4 addr = new Vector4();
			
			int vx = page.x;
			int vy = page.y;
			int vmip = page.mip;

			int mipParent = vmip;
			int xParent = vx;
			int yParent = vy;
			int parentX;
			int parentY;
			int parentMip;
			uint finalPackedAddr;
			// is it a child or a root
			if( vmip < table.maxLevel)
			{
				mipParent = vmip + 1;
				xParent >>= 1;
				yParent >>= 1;
				int mipParentSize = table.size >> mipParent;
				int textureParentAddress = yParent * mipParentSize + xParent;

				// take the physical address in cache of the parent tile
				PhysAddr parentPhysAddr = new PhysAddr( table.mipAddr[ mipParent][ textureParentAddress]);
				parentX = parentPhysAddr.x;
				parentY = parentPhysAddr.y;
				parentMip = parentPhysAddr.mip;
			}
			else
			{
				parentX = 0;
				parentY = 0;
				parentMip = 255;
			}

			// we will remove the current one, physical position set to empty
			finalPackedAddr = PhysAddr.Pack( parentX, parentY, parentMip);

			// reformat
			addr.Set( parentY, parentX, parentMip, page.mip);

			for( int i = vmip; i >= 0; i--)
			{
				int tmip = vmip - i;
				int tsize = 1 << tmip;
				int tx = vx << tmip;
				int ty = vy << tmip;

				// set backward
				rect.Set( tx, ty, tsize, tsize);

				m_runtime.AFRQueue.IssueTableFill( m_fillMat, m_renderTex, m_renderTexClone, 
					m_singleMode, rect, addr, table, i, 1);

				if( i > 0)
				{
					// we can update the parent physical address if this page has more mips
					int mipSize = table.size >> i;
					// end of mip area
					int ex = tx + tsize;
					int ey = ty + tsize;
					// put adress to the current page
					int textureAddress = tx + ty * mipSize;
					int textureJustify = mipSize - ex + tx;
					
					uint[] mipAddrCurrent = table.mipAddr[ i];

					// not pretty but it's for speed
					for( int yy = ty; yy < ey; yy++)
					{
						for( int xx = tx; xx < ex; xx++)
						{
							if( vmip == ( mipAddrCurrent[ textureAddress] & 255u))
								mipAddrCurrent[ textureAddress] = finalPackedAddr;

							textureAddress++;
						}
						textureAddress += textureJustify;
					}
				}
			}
		}

		private void DebugRenderTable( RenderTexture tex, float x, float y, float width, float height)
		{
			// puts negative to convert back to argb colors
			Vector4 source = new Vector4(1, -1, 0, 1);
			m_blitMat.SetVector("_source", source);
			GUI.DrawTexture(new Rect(x, y, width * 2, height), m_dummyTex);
			for( int i = 0; i < m_maxMipCount; i++)
			{
				m_blitMat.SetFloat( "_mip", ( float) i);
				Graphics.DrawTexture( new Rect( x, y, width, height), tex, m_blitMat);
				x += width;
				y += height / 2.0f;
				width /= 2.0f;
				height /= 2.0f;
			}
		}

		public void DebugRender(float targetSize)
		{
			if( m_renderTex == null)
				return;

			if( m_singleMode)
			{
				float aspect = ( float) m_renderTex.height / ( float) m_renderTex.width;
				float size = targetSize;
				float aspectSize = size * aspect;
				GUI.DrawTexture( new Rect( Screen.width - size, Screen.height - 1 - aspectSize, size, aspectSize), m_renderTex, ScaleMode.StretchToFill, false);
			}
			else
			{
				float aspect = ( float) m_renderTex.height / ( float) m_renderTex.width;
				float wSize = targetSize / 2.0f;
				float hSize = wSize * aspect;
				DebugRenderTable( m_renderTex, Screen.width - targetSize, Screen.height - 1 - hSize, wSize, hSize);
				DebugRenderTable( m_renderTexClone, Screen.width - targetSize, Screen.height - 1 - hSize * 2, wSize, hSize);
			}
		}
	}
};
