/*
 * Makes the renderers under this object draw just above a UI widget. init gathers every renderer
 * in the hierarchy and gives each its own material copies. LateUpdate then keeps the copies'
 * render queue at the widget's draw call queue plus RQAdd. In rect mode the copies use a clipping
 * shader fed the panel's viewport rectangle. The copies belong to this component and are destroyed
 * with it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISortBehaviour : MonoBehaviour
{
	public UIWidget widgetBackOfMe;

	public int RQAdd = 1;

	public bool AutoInit;

	[NonSerialized]
	private List<Renderer> m_renderers;

	private List<Material> m_mats;

	[NonSerialized]
	private int m_lastRQ;

	private bool isInit;

	private bool isRect;

	private bool hasSetRect;

	private void Awake()
	{
		if (AutoInit)
		{
			init(widgetBackOfMe, RQAdd);
		}
	}

	/// <summary>
	/// isRect must be set before init builds the copies, because it picks the shader they are made
	/// with.
	/// </summary>
	public void initWithRect(UIWidget widgetBackOfMeT, int rqAdd)
	{
		isRect = true;
		init(widgetBackOfMeT, rqAdd);
	}

	public void init(UIWidget widgetBackOfMeT = null, int rqAdd = 1)
	{
		if (widgetBackOfMeT != null)
		{
			widgetBackOfMe = widgetBackOfMeT;
			RQAdd = rqAdd;
		}
		m_mats = new List<Material>();
		m_renderers = initComponent(transform);
		// One copy is made per distinct source material, so renderers that shared a material still
		// share its copy. For example, three renderers using material A yield one copy of A.
		Dictionary<Material, Material> copies = new Dictionary<Material, Material>();
		List<Material> materials = new List<Material>();
		foreach (Renderer renderer in m_renderers)
		{
			materials.Clear();
			foreach (Material material in renderer.sharedMaterials)
			{
				// An empty slot stays empty, and has no copy to sort.
				if (material == null)
				{
					materials.Add(null);
					continue;
				}
				if (!copies.TryGetValue(material, out var copy))
				{
					if (isRect)
					{
						copy = new Material(Shader.Find("Fenvivex/Particles/AdditiveRect"));
						copy.mainTexture = material.mainTexture;
					}
					else
					{
						copy = new Material(material.shader);
						copy.CopyPropertiesFromMaterial(material);
					}
					copies.Add(material, copy);
				}
				materials.Add(copy);
			}
			renderer.sharedMaterials = materials.ToArray();
			m_mats.AddRange(materials.FindAll(mat => mat != null));
		}
		isInit = true;
		setCliping();
	}

	private void setCliping()
	{
		if (widgetBackOfMe != null && widgetBackOfMe.panel != null && isRect)
		{
			for (int i = 0; i < m_mats.Count; i++)
			{
				setCliping(m_mats[i]);
			}
			hasSetRect = true;
		}
	}

	/// <summary>
	/// Corners 0 and 2 are the panel's bottom-left and top-right, passed as xmin, xmax, ymin, ymax
	/// in viewport space.
	/// </summary>
	private void setCliping(Material tmpMat)
	{
		if (widgetBackOfMe.panel != null)
		{
			Vector3 bottomLeft = UICamera.mainCamera.WorldToViewportPoint(widgetBackOfMe.panel.worldCorners[0]);
			Vector3 topRight = UICamera.mainCamera.WorldToViewportPoint(widgetBackOfMe.panel.worldCorners[2]);
			tmpMat.SetVector("_Rect", new Vector4(bottomLeft.x, topRight.x, bottomLeft.y, topRight.y));
		}
	}

	private void LateUpdate()
	{
		resetRenderQueue();
	}

	/// <summary>
	/// Writes the widget draw call's queue plus RQAdd only when that sum changes. For example, a
	/// queue of 3000 with RQAdd 1 gives 3001. With no initialized widget draw call, the copies are
	/// set to 0 once.
	/// </summary>
	private void resetRenderQueue()
	{
		// Rect clipping is retried each frame until the widget has a panel.
		if (isRect && !hasSetRect)
		{
			setCliping();
		}
		if (isInit && widgetBackOfMe != null && widgetBackOfMe.drawCall != null)
		{
			int renderQueue = widgetBackOfMe.drawCall.renderQueue + RQAdd;
			if (m_lastRQ == renderQueue)
			{
				return;
			}
			m_lastRQ = renderQueue;
			foreach (Material mat in m_mats)
			{
				mat.renderQueue = m_lastRQ;
			}
			return;
		}
		if (m_lastRQ == 0)
		{
			return;
		}
		m_lastRQ = 0;
		foreach (Material mat in m_mats)
		{
			mat.renderQueue = m_lastRQ;
		}
	}

	public static List<Renderer> initComponent(Transform transform)
	{
		List<Renderer> list = new List<Renderer>();
		initComponent(transform, list);
		return list;
	}

	public static void initComponent(Transform transform, List<Renderer> list)
	{
		// Collecting also moves every object in the hierarchy to the layer named UI.
		transform.gameObject.layer = LayerMask.NameToLayer("UI");
		Renderer renderer = transform.gameObject.GetComponent<Renderer>();
		if (renderer != null)
		{
			list.Add(renderer);
		}
		for (int i = 0; i < transform.childCount; i++)
		{
			initComponent(transform.GetChild(i), list);
		}
	}

	public void OnDestroy()
	{
		if (m_mats != null)
		{
			foreach (Material mat in m_mats)
			{
				UnityEngine.Object.Destroy(mat);
			}
		}
	}
}
