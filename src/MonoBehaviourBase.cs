using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Base for game scripts: component lookup, spawn forwarding and easing helpers.
/// </summary>
public class MonoBehaviourBase : MonoBehaviour
	{
	// Useful for class-free level scripting
	public delegate void Task();

	// This version of Invoke saves you from typing the name of the task as a string
	public void Invoke(Task task, float time)
		{
		// Unity looks the name up on this script, so only its own methods work, not lambdas or
		// other objects' methods.
		Invoke(task.Method.Name, time);
		}
		
	// Allow getting of interface components.
	public I GetInterfaceComponent<I> () where I:class
		{
		return GetComponent(typeof( I )) as I;
		}

	/// <summary>
	/// Logs an error but still returns null, so callers must check.
	/// </summary>
	public T GetSafeComponent<T>() where T : MonoBehaviour
		{
		T component = GetComponent<T>();

		if (component == null)
			{
			Debug.LogError("Expected to find component of type "
				+ typeof(T) + " but found none", this);
			}
			
		return component;
		}

	/// <summary>
	/// Visits every MonoBehaviour in the scene. A GameObject with several behaviours adds its
	/// component once per behaviour, so duplicates occur.
	/// </summary>
	public static List<I> FindObjectsOfInterface<I> () where I:class
		{
		UnityEngine.Object[] monoBehaviours = FindObjectsOfType(typeof(MonoBehaviour));
			
		List<I> list = new List<I>();
		
		foreach (MonoBehaviour behaviour in monoBehaviours)
			{
			I component = behaviour.GetComponent(typeof( I )) as I;
			
			if (component != null)
				{
				list.Add(component);
				}
			}
			
		return list;
		}
		
	public virtual GameObject InstantiateDynamic(GameObject original)
		{
		return Singleton<GameManager>.Instance.InstantiateDynamic(original);
		}
		
	public virtual GameObject InstantiateDynamic(GameObject original, Vector3 position, Quaternion quaternion)
		{
		return Singleton<GameManager>.Instance.InstantiateDynamic(original, position, quaternion);
		}

	public Color MultiplyColor(float a, Color c)
		{
		return new Color(c.r * a, c.g * a, c.b * a, c.a);
		}
		
	public Quaternion GetRandomZRotation()
		{
		return Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f));
		}

	public void SetParentWithoutScale(Transform parent)
		{
		Transform t = transform;    // for performance (no need to use "get transform" repeatedly)
		t.parent = parent;
		// Reparenting alters localScale to keep world scale; resetting to one takes the parent's
		// scale.
		t.localScale = Vector3.one;
		}
		
	protected float StepTowardValue(float currentValue, float targetValue, float rate, float deltaTime)
		{
		// The same result for any frame split: rate 5 over 0.1 s closes about 39% of the gap, as
		// do two 0.05 s steps.
		float factor = 1 - Mathf.Exp(-rate * deltaTime);
		return Mathf.Lerp(currentValue, targetValue, factor);
		}

	protected Vector3 StepTowardValue(Vector3 currentValue, Vector3 targetValue, float rate, float deltaTime)
		{
		float factor = 1 - Mathf.Exp(-rate * deltaTime);
		
		return currentValue * (1 - factor) + targetValue * factor;
		}

	// Push-pull function (slow start and stop)
	protected float Bias(float t, float bias)
		{
		t = Mathf.Clamp01(t);
		// Bias(0.5, b) returns b, and bias 0.5 leaves t unchanged. bias must be in (0, 1).
		return (t) / ((((1.0f/bias) - 2.0f)*(1.0f - t)) + 1.0f);
		}
		
	// if the float t is sufficiently close to an integer,
	// bias it to the integer
	protected float BiasToInteger(float t, float delta)
		{
		float rt = Mathf.Round(t);
		// Strict comparison: a gap equal to delta is left alone.
		if (Mathf.Abs(rt - t) < delta)
			{
			return rt;
			}
		else
			{
			return t;
			}
		}

	protected Transform FindTransform(Transform parent, string name)
		{
		Transform t = parent.Find(name);
		
		if (t == null)
			{
			// Logs, then returns null anyway.
			Debug.LogError("Can't find transform " + name);
			}
		
		return t;
		}
	}
