/*
 * Builds the crafting recipe list from the XML text asset at Resources path "_Items/CRAFT", once,
 * when Instance is first read. Each CRAFT/Item element becomes one CraftingItem. Its type
 * attribute picks a CRAFT_TYPE. Its itemID attribute is matched against ITEMS_DB.Instance.items.
 * The Count and Time child elements and each Ingredient child fill in the rest. ITEMS_DB.Instance
 * is read during construction, so it must be available by then.
 */
using UnityEngine;
using System.Xml;

namespace Survival
{
	public class CRAFT
	{
		public enum CRAFT_TYPE
		{
			Common
						,
			Resource
						,
			Weapon
						,
			Armour
						,
			Building
						,
			Garden
						,
			Bonfire
		}    
		
		private static CRAFT instance;
		public CraftingItem[] items;
		public CRAFT ()
		{
			 TextAsset res = (TextAsset)Resources.Load("_Items/CRAFT");  
		     XmlDocument myXmlDocument = new XmlDocument();
		     myXmlDocument.LoadXml (res.text);
					
					 char[] delimiterChars = { ',' };
					 
					 XmlNodeList xmlItems= myXmlDocument.SelectNodes("CRAFT/Item");
					 items=new CraftingItem[xmlItems.Count];
					 	
					 	for(int i=0;i<items.Length;i++)
							{
								items[i]=new CraftingItem();

							string type=xmlItems[i].Attributes["type"].InnerText;
								
							// A type string not listed here leaves type at the enum default,
							// Common, which is the first member with value 0.
							switch(type)
								{
								case "Common":items[i].type=CRAFT_TYPE.Common;break;
								case "Resource":items[i].type=CRAFT_TYPE.Resource;break;
								case "Weapon":items[i].type=CRAFT_TYPE.Weapon;break;
								case "Armour":items[i].type=CRAFT_TYPE.Armour;break;
								case "Building":items[i].type=CRAFT_TYPE.Building;break;
								case "Garden":items[i].type=CRAFT_TYPE.Garden;break;
								case "Bonfire":items[i].type=CRAFT_TYPE.Bonfire;break;

								}

								int itemID=int.Parse(xmlItems[i].Attributes["itemID"].InnerText);
								
								// This is a linear search where the first entry with a matching ID
								// wins. If no entry matches, itemInBD is not assigned.
								foreach(ITEMS_DB.ItemWithSprite dbItem in ITEMS_DB.Instance.items)
									{
										if(dbItem.item.ID==itemID)
											{
											items[i].itemInBD=dbItem;
											break;
											}
									}

								items[i].count=int.Parse(xmlItems[i].SelectSingleNode("Count").InnerText);
								// Time is read with a point as the decimal separator, whatever the
								// culture.
								items[i].time=float.Parse(xmlItems[i].SelectSingleNode("Time").InnerText, System.Globalization.CultureInfo.InvariantCulture);

								XmlNodeList ingredients= xmlItems[i].SelectNodes("Ingredient");
									items[i].ingredients=new CraftingIngredient[ingredients.Count];

										for(int j=0;j<items[i].ingredients.Length;j++)
											{

													items[i].ingredients[j]=new CraftingIngredient();
													int idIngridient=int.Parse(ingredients[j].Attributes["itemID"].InnerText);

														foreach(ITEMS_DB.ItemWithSprite dbItem in ITEMS_DB.Instance.items)
															{
																if(dbItem.item.ID==idIngridient)
																	{
																	items[i].ingredients[j].itemInBD=dbItem;
																	
																	break;
																	}
															}

																// The ingredient amount is the element's text, so
																// <Ingredient itemID="5">3</Ingredient> means 3 of
																// item 5.
																items[i].ingredients[j].count=int.Parse(ingredients[j].InnerText);
											}

							}
				    			
		}

		public static CRAFT Instance {
            get {
                // The instance is created on first access, with no locking.
                if (instance == null) {
                    instance = new CRAFT();
                }
                return instance;
            }
        }
	}
}
