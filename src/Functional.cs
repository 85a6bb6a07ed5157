using System;
using System.Collections.Generic;

/// <summary>
/// Array helpers: Map converts every element, Select converts and drops the null results. Map is also an extension
/// method (array.Map(f)).
/// </summary>
public static class Functional
{
	public static TResult[] Map<TResult, TSource>(this TSource[] source, Func<TSource, TResult> convert)
	{
		return Array.ConvertAll(source, e => convert(e));
	}

	public static TResult[] Select<TResult, TSource>(TSource[] source, Func<TSource, TResult> convert) where TResult : class
	{
		List<TResult> results = new List<TResult>();
		foreach (TSource element in source)
		{
			TResult result = convert(element);
			if (result != null)
			{
				results.Add(result);
			}
		}
		return results.ToArray();
	}
}
