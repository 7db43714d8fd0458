using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Calrefen.Scan
{
	/// <summary>Enumerator type representing the iteration state over a collection.</summary>
	/// <remarks>
	/// <para>This supports the .Net enumeration interface over key-value pairs in a native object.</para>
	/// <para>Note that this uses marshalling logic for each key-value pair as it is iterated and not for the entire collection at once.</para>
	/// </remarks>
	/// <category>data</category>
	public class DictEnumerator : IEnumerator
	{
		/// <summary>Implementation of <see cref="IEnumerator.MoveNext" />.</summary>
		/// <returns><code>true</code> if successful and after increasing the enumeration cursor; <code>false</code> otherwise.</returns>
		public bool MoveNext()
		{
			// Once the end has been reached every later call returns false until Reset clears the
			// flag; the native iterator is not advanced again.
			if (final)
				return false;

			// The first call must not increment, because a fresh iterator already points at the
			// first pair; skipping it would lose that pair.
			if (!used)
			{
				// start at head of the dict
				used = true;
			}
			else
			{
				ScanApiNative.IteratorIncrement(ref it);
			}

			// A zero from the native check means the iterator is past the last pair, so an empty
			// dictionary ends on the first call.
			uint good = ScanApiNative.IteratorIsGood(it);
			if (good == 0)
			{
				// end of dict
				final = true;
				return false;
			}

			// fell through; we are in the middle of the collection now
			return true;
		}

		/// <summary>Implementation of <see cref="IEnumerator.Reset" />.</summary>
		public void Reset()
		{
			used = false;
			final = false;
			// The old iterator is freed before a new one is made, so Reset does not leak the
			// previous native handle.
			ScanApiNative.ObjectFree(it); // allowed on NULL
			it = ScanApiNative.DictionaryNewIterator(dict.handle);
		}

		/// <summary>
		/// <para>Implementation of <see cref="IEnumerator.Current" />.</para>
		/// <para>Type: <see cref="System.Collections.Generic.KeyValuePair{TKey, TValue}" />.</para>
		/// <para>Present value of the iterator, the key-value pair that the enumeration cursor is on.</para>
		/// </summary>
		/// <exception cref="System.InvalidOperationException">Native error thrown under it.</exception>
		public object Current
		{
			get
			{
				// Keys longer than this buffer cannot be read in full by this getter.
				const int cbKey = 512; // same as API_BITMAP_LINKS_MAX_LEN and API_DICT_MAX_STR_LEN
				string key, value;

				// get the key from the included native buffer
				IntPtr buf = IntPtr.Zero;
				try
				{
					buf = Marshal.AllocHGlobal(cbKey);
					ScanApiNative.IteratorGetKey(it, buf, cbKey);
					key = Marshal.PtrToStringAnsi((buf));
				}
				catch (System.Exception e)
				{
					throw new System.InvalidOperationException("Iterator access failed.", e);
				}
				finally
				{
					if (buf != IntPtr.Zero)
						Marshal.FreeHGlobal(buf);
					// Cleared so the second finally block does not free the key buffer a second
					// time.
					buf = IntPtr.Zero;
				}

				// try to get the value from the included native buffer
				// the value can be a 0 length string
				try
				{
					// A size of zero means an empty value, so no buffer is allocated and the
					// result is an empty string rather than null.
					int cb = ScanApiNative.IteratorGetValueSize(it);
					if (cb == 0)
					{
						value = "";
					}
					else
					{
						buf = Marshal.AllocHGlobal(cb);
						ScanApiNative.IteratorGetValue(it, buf, cb);
						value = Marshal.PtrToStringAnsi(buf);
					}
				}
				catch (System.Exception e)
				{
					throw new System.InvalidOperationException("Iterator access failed.", e);
				}
				finally
				{
					if (buf != IntPtr.Zero)
						Marshal.FreeHGlobal(buf);
					buf = IntPtr.Zero;
				}

				return new KeyValuePair<string, string>(key, value);
			}
		}

		/// <summary>
		/// <para><c>public DictEnumerator(Dictionary d);</c></para>
		/// <para>Create a new enumeration cursor over a dictionary.</para>
		/// <para>This uses the native dict iterator such that a snapshot of the dict is used.</para>
		/// </summary>
		/// <param name="d">Dictionary to iterate over.</param>
		public DictEnumerator(Dictionary d)
		{
			dict = d;
			// The iterator is created at construction, so a MoveNext without a Reset starts from
			// the head.
			it = ScanApiNative.DictionaryNewIterator(dict.handle);
		}

		/// <summary><c>~DictEnumerator()</c> Free the native iterator.</summary>
		~DictEnumerator()
		{
			// The finalizer is the only place the native iterator is released besides Reset.
			ScanApiNative.ObjectFree(it); // allowed on NULL
		}

		IntPtr it = (new IntPtr());
		Dictionary dict = null;
		bool used = false;
		bool final = false;
	}
}
