/*
 * Bundles text meshes, sprites and number tickers behind one handle, so callers can push a number,
 * text or sprite to all of them at once. Each constructor seeds one kind and AddElement appends
 * more. The Apply methods activate and update every element of the kinds present and report
 * whether any existed, and gameObject stands for the whole group.
 */
using UnityEngine;

public class UIElementGeneric 
{
	public tk2dTextMesh[] mesh;
	public tk2dSprite[] sprite;
	public TextFieldTicker[] ticker;
	
	public UIElementGeneric(tk2dTextMesh newMesh)
	{
		mesh = new tk2dTextMesh[]{newMesh};
	}
	
	public UIElementGeneric(tk2dSprite newSprite)
	{
		sprite = new tk2dSprite[]{newSprite};
	}

	public UIElementGeneric(TextFieldTicker newTicker)
	{
		ticker = new TextFieldTicker[]{newTicker};
		// The ticker's own text mesh is also kept as a mesh, so Apply(int) writes the raw number
		// there too. The ticker's Update then replaces that text with its formatted count on its
		// next frame.
		tk2dTextMesh	tickerMesh	=	newTicker.GetComponent<tk2dTextMesh>();
		if(tickerMesh)
			mesh	=	new tk2dTextMesh[]{tickerMesh};

	}
	
	public void AddElement(tk2dTextMesh newMesh)
	{
		if(mesh == null)
		{
			mesh = new tk2dTextMesh[]{newMesh};
		}
		
		else
		{
			// Arrays grow by copying into a new array one slot longer, so each add costs a pass
			// over the existing elements.
			tk2dTextMesh[] previous = mesh;
				mesh = new tk2dTextMesh[mesh.Length+1]; 
			for(int i=0; i<previous.Length; i++)
			{
				mesh[i] = previous[i];
			}

			mesh[previous.Length] = newMesh;
		}
	}
	public void AddElement(tk2dSprite newSprite)
	{
		if(sprite == null)
		{
			sprite = new tk2dSprite[]{newSprite};
		}
		
		else
		{
			tk2dSprite[] previous = sprite;
			sprite = new tk2dSprite[sprite.Length+1]; 
			for(int i=0; i<previous.Length; i++)
			{
				sprite[i] = previous[i];
			}

			sprite[previous.Length] = newSprite;
		}
	}
	public void AddElement(TextFieldTicker newTicker)
	{
		if(ticker == null)
		{
			ticker = new TextFieldTicker[]{newTicker};
		}
		
		else
		{
			TextFieldTicker[] previous = ticker;
				ticker = new TextFieldTicker[ticker.Length+1]; 
			for(int i=0; i<previous.Length; i++)
			{
				ticker[i] = previous[i];
			}

			ticker[previous.Length] = newTicker;
		}
	}
	
	// Apply a text update to the UI element
	public bool Apply(int newValue, bool immediatelySetTickerValue=false)
	{
		bool applyMade = false;

		if(ticker!=null) 
		{
			for(int i=0; i<ticker.Length; i++) 
			{
				ticker[i].gameObject.active = true;

				// A value of zero or below gives a ticker target of 0. immediatelySetTickerValue
				// also sets currentValue, so the ticker shows the value without counting.
				if(newValue>0)
					ticker[i].targetValue = newValue;

				else
					ticker[i].targetValue = 0;

				if(immediatelySetTickerValue)
					ticker[i].currentValue = newValue;

			}
			
			// Any non-null array counts as applied, even an empty one.
			applyMade = true;
		}
		
		if(mesh!=null) 
		{
			for(int i=0; i<mesh.Length; i++) 
			{
				mesh[i].gameObject.active = true;
				mesh[i].text = newValue.ToString();	
			}
			
			applyMade = true;
		} 
		
		return applyMade;
	}

	// Apply a text update to the UI element
	public bool Apply(string newText)
	{
		if(mesh!=null) 
		{
			for(int i=0; i<mesh.Length; i++) 
			{
				mesh[i].gameObject.active = true;
				mesh[i].text = newText;	
			}
			
			return true;
		}
		else {
			return false;
		}
	}
	
	// Apply a sprite ID update to the UI element
	public bool ApplySpriteID(int newID)
	{
		if(sprite!=null) 
		{
			for(int i=0; i<sprite.Length; i++) 
			{
				// A negative id hides every sprite instead of changing it.
				if(newID>=0)
				{
					sprite[i].gameObject.active = true;
					sprite[i].spriteId = newID;	
				}
				
				else
				{
					sprite[i].gameObject.active = false;
				}
			}
			
			return true;
		}
		else {
			return false;
		}
	}
	
	// Apply a sprite name update to the UI element
	public bool ApplySpriteID(string spriteName)
	{
		if(sprite!=null) 
		{
			for(int i=0; i<sprite.Length; i++) 
			{
				// The id is looked up per sprite, so sprites from different collections resolve
				// the same name separately; a negative result hides that sprite.
				int spriteID	=	sprite[i].GetSpriteIdByName(spriteName);
				
				if(spriteID>=0)
				{
					sprite[i].gameObject.active = true;
					sprite[i].spriteId = spriteID;	
				}
				
				else
				{
					sprite[i].gameObject.active = false;
				}
			}
			
			return true;
		}
		else {
			return false;
		}
	}
	
	public void SetActiveState (bool newState)
	{
		gameObject.active = newState;
	}
	
	public GameObject gameObject
	{
		get {
			// Lookup order is mesh, then sprite, then ticker, taking the first element found; with
			// none, it logs an error and returns null.
			if(mesh!=null)
			{
				if(mesh.Length>0)
				{
					return mesh[0].gameObject;
				}
			}
			
			if(sprite!=null)
			{
				if(sprite.Length>0)
				{
					return sprite[0].gameObject;
				}
			}

			if(ticker!=null) 
			{
				if(ticker.Length>0) 
				{
					return ticker[0].gameObject;
				}
			}
			
			Debug.LogError("Malformed or improperly constructed UI element: there is no reference to a UI element in the UIElementGeneric");
			return null;
		}
	}
}
