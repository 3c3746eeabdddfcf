/*
 * Two singleton caches built on StringIdCache, each with a fixed load method and a capacity of
 * 1000. Each one translates between cached StringKeyInfo items and a single entity type:
 * sub-string values for one cache and object property values for the other. CopyItem builds an
 * item from the entity's ID and text and returns null for a null or different entity. ItemToEntity
 * fills a given entity from an item and text, and it silently does nothing for any other entity
 * type.
 */
using System;

// the important stuff
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.Server
{
	internal class LabelObjectStringCache : StringIdCache
	{
		private static readonly LabelObjectStringCache m_Instance = new LabelObjectStringCache(ECacheLoadMethod.Fixed);
	
		/// <summary>
		/// Returns the Singleton instance of the <see cref="LabelObjectStringCache"/> class.
		/// </summary>
		public static LabelObjectStringCache Instance
		{
			get { return m_Instance; }
		}

		private LabelObjectStringCache(ECacheLoadMethod loadMethod)
			: base(loadMethod)
		{
			// Set after the base constructor has run, so it replaces whatever capacity the base
			// assigns.
			m_capacity = 1000;
		}

		protected override StringKeyInfo CopyItem(IDataEntity iEntity)
		{
			if (iEntity == null)
				return null;
			BtSubStringValuesEntity entity = iEntity as BtSubStringValuesEntity;
			if (entity == null)
				return null;
			StringKeyInfo info = new StringKeyInfo(entity.SubStringValueID, entity.String);
			return info;
		}

		protected override void ItemToEntity(StringKeyInfo item, string sText, IDataEntity iEntity)
		{
			BtSubStringValuesEntity entity = iEntity as BtSubStringValuesEntity;
			if (entity == null)
				return;
			// Copies the item's key into SecondaryKey, flags the entity as selected for its sub
			// key, and sets the text.
			entity.SecondaryKey = item.Key;
			entity.FlagSelectedForSubKey(true);
			entity.String = sText;
		}
	}

	internal class LabelObjectPropertyCache : StringIdCache
	{
		private static readonly LabelObjectPropertyCache m_Instance = new LabelObjectPropertyCache(ECacheLoadMethod.Fixed);

		/// <summary>
		/// Returns the Singleton instance of the <see cref="LabelObjectPropertyCache"/> class.
		/// </summary>
		public static LabelObjectPropertyCache Instance
		{
			get { return m_Instance; }
		}

		private LabelObjectPropertyCache(ECacheLoadMethod loadMethod)
			: base(loadMethod)
		{
			m_capacity = 1000;
		}

		protected override StringKeyInfo CopyItem(IDataEntity iEntity)
		{
			if (iEntity == null)
				return null;
			BtObjectPropertyValuesEntity entity = iEntity as BtObjectPropertyValuesEntity;
			if (entity == null)
				return null;
			StringKeyInfo info = new StringKeyInfo(entity.ObjectPropertyValueID, entity.String);
			return info;
		}

		protected override void ItemToEntity(StringKeyInfo item, string sText, IDataEntity iEntity)
		{
			BtObjectPropertyValuesEntity entity = iEntity as BtObjectPropertyValuesEntity;
			if (entity == null)
				return;
			// With empty text, only the item's ID is copied into the entity. Otherwise it is
			// filled through the secondary key the same way as in the sub-string cache.
			if (string.IsNullOrEmpty(sText))
				entity.ObjectPropertyValueID = item.ID;
			else
			{
				entity.SecondaryKey = item.Key;
				entity.FlagSelectedForSubKey(true);
				entity.String = sText;
			}
		}
	}

}
