/*
 * Wraps a comparison delegate, and optionally a hash delegate, as an IEqualityComparer. Without a
 * hash delegate every non-null value hashes to 0, so hashed lookups rest entirely on the
 * comparison delegate.
 */
using System;
using System.Collections.Generic;

public class GenericEqualityComparer<T> : IEqualityComparer<T>
{
	private readonly Func<T, T, bool> _comparer;
	private readonly Func<T, int> _hashCodeEvaluator;
	
	public GenericEqualityComparer(Func<T, T, bool> comparer)
	{
		_comparer = comparer;
	}
	
	public GenericEqualityComparer(Func<T, T, bool> comparer, Func<T, int> hashCodeEvaluator)
	{
		_comparer = comparer;
		_hashCodeEvaluator = hashCodeEvaluator;
	}
	
	public bool Equals(T x, T y)
	{
		return _comparer(x, y);
	}
	
	public int GetHashCode(T obj)
	{
		if (obj == null)
			throw new ArgumentNullException("obj");
		if (_hashCodeEvaluator == null)
			return 0;
		return _hashCodeEvaluator(obj);
	}
}
