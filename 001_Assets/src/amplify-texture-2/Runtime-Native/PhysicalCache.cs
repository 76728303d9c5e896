using System;
using UnityEngine;

namespace AmplifyTexture
{
	[Serializable]
	public sealed class PhysicalCache
	{
		public enum Compression
		{
			None,
			BlockBased
		}

		public enum Size
		{
			_32MB_2K,
			_64MB_4K,
			_128MB_4K,
			_256MB_8K,
			_512MB_8K,
			_1024MB_16K,
			_2048MB_16K,
		}

		// cache texture
		private RenderTexture m_diffuseTexture;
		private RenderTexture m_normalTexture;
		private RenderTexture m_specularTexture;

		// load at runtime
		private VirtualTextureBase[] m_assets;

		// runtime component
		private AmplifyTextureCameraBase m_runtime;

		// physical texture
		private PhysicalTable m_physicalTable;

		// mru
		private PageStreamer m_pageStreamer;
		private int m_numPagesPerWidth;
		private int m_numPagesPerHeight;
		private int m_numAvailablePages;
		private int m_numAllocatedPages;
		private MruDictionary<Page, PhysAddr> m_mru;


		// native code interface
		private IntPtr nativeInst = IntPtr.Zero;


		internal PhysicalCache( VirtualTextureBase[] assets, AmplifyTextureCameraBase runtime, PhysicalTable physicalTable)
		{
		
			m_assets = assets;
			m_runtime = runtime;
			m_physicalTable = physicalTable;


			int pageSize = assets[ 0].PageSize;
			bool useAlpha = false, useNormals = false, useDisplacement = false, useOcclusion = false, useSpecular = false;
			for( int i = 0; i < assets.Length; i++)
			{
				if( assets[ i].UseAlpha)
					useAlpha = true;
				if( assets[ i].UseNormal)
					useNormals = true;
				if( assets[ i].UseDisplacement)
					useDisplacement = true;
				if( assets[ i].UseOcclusion)
					useOcclusion = true;
				if( assets[ i].UseSpecular)
					useSpecular = true;
			}

			// page streamer
			m_pageStreamer = new PageStreamer( assets, runtime);

			// compute cache size
			m_numPagesPerWidth = Mathf.FloorToInt( ( float) runtime.CacheWidth / ( float) pageSize);
			m_numPagesPerHeight = Mathf.FloorToInt( ( float) runtime.CacheHeight / ( float) pageSize);
			m_numAvailablePages = m_numPagesPerWidth * m_numPagesPerHeight;

			// mru
			m_mru = new MruDictionary<Page, PhysAddr>( m_numAvailablePages);
			m_numAllocatedPages = 0;

			// upload flags
			uint uploadFlags = 0;
			if( useAlpha)
				uploadFlags |= 4u;
			if( useNormals || useDisplacement || useOcclusion)
				uploadFlags |= 8u;
			if( useSpecular)
				uploadFlags |= 16u;
			if( runtime.CacheCompression == Compression.BlockBased)
				uploadFlags |= 2u;

			// initialize render textures
			m_diffuseTexture = CreateCacheRenderTex(
				"AT-DiffuseCache", 
				runtime.CacheWidth, runtime.CacheHeight,
				RenderTextureReadWrite.sRGB);
			
			if( useNormals || useDisplacement || useOcclusion)
			{
				m_normalTexture = CreateCacheRenderTex( 
					"AT-NormalCache",
					runtime.CacheWidth, runtime.CacheHeight,
					RenderTextureReadWrite.Linear);
			}
			else
			{
				// create small normal map to save space
				m_normalTexture = CreateCacheRenderTex( 
					"AT-NormalCache",
					32, 32,
					RenderTextureReadWrite.Linear);
			}

			if( useSpecular)
			{
				m_specularTexture = CreateCacheRenderTex(
					"AT-SpecularCache",
					runtime.CacheWidth, runtime.CacheHeight, 
					RenderTextureReadWrite.Linear);
			}
			else
			{
				// create small specular map to save space
				m_specularTexture = CreateCacheRenderTex(
					"AT-SpecularCache",
					32, 32, 
					RenderTextureReadWrite.Linear);
			}

			// native resources
			if( nativeInst != IntPtr.Zero)
			{
				NativeRuntime.LowLevelAPI_DestroyPageUploadInstance( nativeInst);
			}

			nativeInst = NativeRuntime.LowLevelAPI_CreatePageUploadInstance(
				( uint) pageSize, 
				( uint) runtime.PagesPerFrame,
				( uint) runtime.CacheWidth,
				( uint) runtime.CacheHeight,
				m_diffuseTexture.GetNativeTexturePtr(),
				m_normalTexture.GetNativeTexturePtr(),
				m_specularTexture.GetNativeTexturePtr(),
				uploadFlags);

			if( nativeInst == IntPtr.Zero)
			{
				ErrorHandler.ErrorShutdown( new Exception( "Failed initializing native page streaming system."), true);
			}

			ClearRenderTextures();
		}
		
		public Texture DiffuseTexture { get { return m_diffuseTexture; } }
		public Texture NormalTexture { get { return m_normalTexture; } }
		public Texture SpecularTexture { get { return m_specularTexture; } }
		internal PageStreamer Streamer { get { return m_pageStreamer; } }
		public int NumPagesPerWidth { get { return m_numPagesPerWidth; } }
		public int NumPagesPerHeight { get { return m_numPagesPerHeight; } }
		public int NumAvailablePages { get { return m_numAvailablePages; } }
		public int NumAllocatedPages { get { return m_numAllocatedPages; } }

		internal RenderTexture CreateCacheRenderTex( string name, int width, int height, RenderTextureReadWrite readWrite)
		{
			var dummy = new RenderTexture( width, height, 0, RenderTextureFormat.ARGB32, readWrite);
			dummy.hideFlags = HideFlags.DontSave;
			dummy.name = name;
			dummy.anisoLevel = ( int) m_runtime.AnisoLevel;
			dummy.filterMode = m_runtime.Filter;
			dummy.wrapMode = TextureWrapMode.Clamp;
			dummy.isPowerOfTwo = true;
			dummy.dimension = UnityEngine.Rendering.TextureDimension.Tex2D;
			dummy.useMipMap = false;
			dummy.autoGenerateMips = false;

			dummy.Create();

			return dummy;
		}

		internal void DestroyCacheRenderTex( ref RenderTexture rtex)
		{
			if( rtex != null)
			{
				RenderTexture.active = null;
				if( Application.isEditor)
					GameObject.DestroyImmediate( rtex);
				else
					GameObject.Destroy( rtex);
				rtex = null;
			}
		}

		internal Texture2D CreatePageTex( string name, int width, int height)
		{
			var dummy = new Texture2D( width, height, TextureFormat.ARGB32, false, true);
			dummy.hideFlags = HideFlags.DontSave;
			dummy.name = name;
			dummy.filterMode = FilterMode.Point;
			dummy.anisoLevel = 0;
			dummy.wrapMode = TextureWrapMode.Clamp;

			return dummy;
		}

		internal void DestroyTex( ref Texture2D tex)
		{
			if( tex != null)
			{
				GameObject.DestroyImmediate( tex);
				tex = null;
			}
		}

		internal void Destroy()
		{
			if( m_pageStreamer != null)
			{
				m_pageStreamer.Destroy();
				m_pageStreamer = null;
			}

			DestroyCacheRenderTex( ref m_diffuseTexture);
			DestroyCacheRenderTex( ref m_normalTexture);
			DestroyCacheRenderTex( ref m_specularTexture);

			NativeRuntime.LowLevelAPI_DestroyPageUploadInstance( nativeInst);

			m_mru = null;
		}

		private void ClearRenderTextures()
		{
			m_runtime.AFRQueue.IssueClear( m_diffuseTexture, 0, false, true, Color.black, 0.0f);
			m_runtime.AFRQueue.IssueClear( m_normalTexture, 0, false, true, new Color( 0.5f, 0.5f, 0.5f, 0.5f), 0.0f);
			m_runtime.AFRQueue.IssueClear( m_specularTexture, 0, false, true, Color.white, 0.0f);
		}

		internal void Clear()
		{
			m_pageStreamer.Clear();

			m_mru.Clear();
			m_numAllocatedPages = 0;

			ClearRenderTextures();
		}

		internal bool LostData()
		{
			if( !m_diffuseTexture.IsCreated())
				return true;

			if( !m_normalTexture.IsCreated())
				return true;

			if( !m_specularTexture.IsCreated())
				return true;

			return false;
		}

		internal bool Touch( Page page)
		{
			return m_mru.Touch( page);
		}

		internal void ProcessRequests( Page[] requests, int requestCount, int lowestMipCount, bool forceSync)
		{
			for( int i = 0; i < requestCount; i++)
			{
				Page page = requests[ i];
				PhysAddr physicalAddress;
				if( !m_mru.TryGetValue( page, out physicalAddress))
				{
					// load async for first n-lower mips
					m_pageStreamer.Load( page, forceSync || i < lowestMipCount);
				}
			}
		}

		internal void SubmitPage( PageRequest pageReq)
		{
			Page page = pageReq.page;

			// just locate a page
			if( m_numAllocatedPages == m_numAvailablePages)
			{
				// remove the last one
				Page removedPage = m_mru.GetLast().Key;
				page.physicalAddress = removedPage.physicalAddress;

				m_mru.RemoveLast();

				// remove from the page table
				m_physicalTable.RemovePage( removedPage);
			}
			else
			{
				int x = m_numAllocatedPages % m_numPagesPerWidth;
				int y = m_numAllocatedPages / m_numPagesPerWidth;

				page.physicalAddress.Set( x, y, page.mip);

				m_numAllocatedPages++;
			}

			m_mru.Add( page, page.physicalAddress);

			// update physical table
			m_physicalTable.AddPage( page);

			// upload to the cache
			// increments by x the cell width of the virtual assets
			// y is incremented each fixed cell height size
			int xOffset = page.physicalAddress.x * m_assets[ page.asset].PageSize;
			int yOffset = page.physicalAddress.y * m_assets[ page.asset].PageSize;

			m_runtime.AFRQueue.IssuePageUpload(nativeInst, xOffset, yOffset, pageReq);
		}

		internal int Update( int maxUploadCount)
		{
			int numUploads = m_pageStreamer.UploadAvailablePages( maxUploadCount);

			return numUploads;
		}

		internal void DebugRender( int targetSize)
		{
			if( m_diffuseTexture == null)
				return;

			float aspect = ( float) m_diffuseTexture.height / ( float) m_diffuseTexture.width;
			float size = targetSize;
			float aspectSize = size * aspect;
			GUI.DrawTexture( new Rect( 0.0f, 0.0f, size, aspectSize), m_diffuseTexture, ScaleMode.StretchToFill, false);

			if( m_normalTexture != null && m_normalTexture.width > 32 )
			{
				GUI.DrawTexture( new Rect( size, 0.0f, size, aspectSize), m_normalTexture, ScaleMode.StretchToFill, false);
			}

			if( m_specularTexture != null && m_specularTexture.width > 32 )
			{
				GUI.DrawTexture( new Rect( size * 2.0f, 0.0f, size, aspectSize), m_specularTexture, ScaleMode.StretchToFill, false);
			}
		}
	}
};
