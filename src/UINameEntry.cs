/*
 * A name field: when editing ends, the text is sent as the username through the game services, if
 * they are a ProtoNet, and the field hides itself 0.1 s later.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINameEntry : MonoBehaviour
{
	#region private variables

	[SerializeField]
	private InputField m_field;

	#endregion

    #region Monobehaviour functions

    // Use this for initialization
    void Start()
    {
        m_field.onValidateInput += ValidateInput;
        // onEndEdit passes the field's final text to SetName.
        m_field.onEndEdit.AddListener(SetName);
    }

	public void SetName(string name)
	{
		ProtoNet pNet = Game.GameServices as ProtoNet;
		
		// If the services are another type, nothing is sent and the field stays visible.
		if(pNet.NotNull())
		{
			pNet.UISetUsername(name);
            LeanTween.delayedCall(0.1f, HideThis);
		}	
	}

    void HideThis()
    {
        gameObject.SetActive(false);
    }

	char ValidateInput(string text, int charIndex, char addedChar)
	{
		if (text.Length > 3)
		{
			return addedChar;
		}

		return addedChar;
	}
	#endregion monobehaviour functions
}
