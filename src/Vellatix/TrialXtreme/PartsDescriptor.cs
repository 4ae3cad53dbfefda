/*
 * Keys parts by the type TypeOf gives, so setting a part replaces any earlier one of that type. A
 * descriptor is built from an info and parts or from JSON, where names that find no asset are
 * skipped. Equals asks for the same info and the same part in every type.
 */
using System.Collections.Generic;
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// An item with its active part of each part type, stored as {"info": name, "parts": [names]}.
	/// </summary>
	public abstract class PartsDescriptor<TInfo, TPart> : ICoding where TInfo : Asset where TPart : ShopAsset
	{
		public TInfo info;
		readonly Dictionary<Asset, TPart> _parts = new Dictionary<Asset, TPart>();

		protected PartsDescriptor(TInfo info, IEnumerable<TPart> parts)
		{
			this.info = info;
			foreach (var part in parts)
			{
				SetActivePart(part);
			}
		}

		protected PartsDescriptor(JsonHash hash)
			: this(Assets.GetItem<TInfo>(hash.GetString("info")), new List<TPart>())
		{
			// The base constructor got an empty list, so parts come only from these names.
			foreach (var name in hash.GetEnum<string>("parts"))
			{
				var part = Assets.GetItem<TPart>(name);
				if (part)
				{
					SetActivePart(part);
				}
			}
		}

		protected abstract Asset TypeOf(TPart part);

		/// <summary>
		/// Dictionary values, whose order isn't tied to the order the parts were set.
		/// </summary>
		public IEnumerable<TPart> activeParts { get { return _parts.Values; } }

		public void SetActivePart(TPart part)
		{
			_parts[TypeOf(part)] = part;
		}

		public override bool Equals(object obj)
		{
			var other = obj as PartsDescriptor<TInfo, TPart>;
			if (other == null || other.info != info || other._parts.Count != _parts.Count)
			{
				return false;
			}
			foreach (var pair in _parts)
			{
				TPart part;
				if (!other._parts.TryGetValue(pair.Key, out part) || part != pair.Value)
				{
					return false;
				}
			}
			return true;
		}

		public void Encode(JsonHash hash)
		{
			hash.Set("info", info);
			hash.Set("parts", new List<TPart>(activeParts));
		}
	}
}
