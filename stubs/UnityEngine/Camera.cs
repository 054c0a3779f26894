// Stand-in for the Unity engine: Camera (unrotated, looking along +z) and Physics against the plane z = 0.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The Camera on the first active live GameObject tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.registry)
					if (go.tag == "MainCamera" && go.activeInHierarchy)
						return go.GetComponent<Camera>();
				return null;
			}
		}

		private float Aspect { get { return (Screen.width * rect.width) / (Screen.height * rect.height); } }
		private float TanHalf { get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		/// <summary>Ray from the camera through a pixel (origin bottom-left); the direction has z = 1, not normalized.</summary>
		public Ray ScreenPointToRay(Vector3 pixel)
		{
			float vx = (pixel.x / Screen.width - rect.x) / rect.width;
			float vy = (pixel.y / Screen.height - rect.y) / rect.height;
			float nx = 2f * vx - 1f;
			float ny = 2f * vy - 1f;
			Vector3 position = transform.position;
			if (orthographic)
			{
				Vector3 offset = new Vector3(nx * orthographicSize * Aspect, ny * orthographicSize, 0f);
				return new Ray(position + offset, Vector3.forward);
			}
			float tanHalf = TanHalf;
			return new Ray(position, new Vector3(nx * tanHalf * Aspect, ny * tanHalf, 1f));
		}

		/// <summary>Pixel of a world point (inverse of ScreenPointToRay); z is the depth along +z from the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 d = world - transform.position;
			float nx;
			float ny;
			if (orthographic)
			{
				nx = d.x / (orthographicSize * Aspect);
				ny = d.y / orthographicSize;
			}
			else
			{
				float tanHalf = TanHalf;
				nx = d.x / (d.z * tanHalf * Aspect);
				ny = d.y / (d.z * tanHalf);
			}
			float vx = (nx + 1f) * 0.5f;
			float vy = (ny + 1f) * 0.5f;
			float px = (vx * rect.width + rect.x) * Screen.width;
			float py = (vy * rect.height + rect.y) * Screen.height;
			return new Vector3(px, py, d.z);
		}
	}

	public static class Physics
	{
		/// <summary>Hits only the battlefield plane z = 0.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			if (ray.direction.z == 0f)
				return false;
			float t = -ray.origin.z / ray.direction.z;
			if (t <= 0f)
				return false;
			Vector3 p = ray.origin + ray.direction * t;
			p.z = 0f;
			hitInfo.point = p;
			hitInfo.distance = t * ray.direction.magnitude;
			return true;
		}
	}
}
