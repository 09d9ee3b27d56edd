/*
 * Recolours a button's image and label between normal and highlighted colours and sets whether its
 * Button stays interactable. OnEnable applies the inspector state, and ModifyButtonOnPress
 * highlights the button without disabling it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CustomButton : MonoBehaviour
{	
	
	[Header("BUTTON IMAGE")]
	[SerializeField]
	private Image buttonImage;
	[SerializeField]
	private Color normalImageColor;
	[SerializeField]
	private Color highlightedImageColor;

	
	[Header("BUTTON TEXT")]
	[SerializeField]
	private TextMeshProUGUI buttonText;
	[SerializeField]
	private Color normalTextColor;
	[SerializeField]
	private Color highlightedTextColor;

	
	[Header("BOOL")]
	public bool isSelected;
	public bool disableOnSelect = true;

	private Button thisButton;
	
	private void OnEnable()
	{
		thisButton = this.GetComponent<Button>();
		if (thisButton == null)
			return;

		ModifyButton(isSelected, disableOnSelect);
	}
	
	/// <summary>
	/// Missing image, text or Button references are skipped. Interactable is reset to true first,
	/// so only a selected button that also asks to be disabled ends up non-interactable.
	/// </summary>
	public void ModifyButton(bool _isSelected, bool _disableOnSelect = true) 
	{
		if (buttonImage)
			buttonImage.color = (_isSelected) ? highlightedImageColor : normalImageColor;

		if (buttonText)
			buttonText.color = (_isSelected) ? highlightedTextColor : normalTextColor;

		if(thisButton)
		{
			thisButton.interactable = true;
			if (_isSelected && _disableOnSelect)
				thisButton.interactable = false;
		}
	}
	
	public void ModifyButtonOnPress()
	{
		ModifyButton(true, false);
	}
}
