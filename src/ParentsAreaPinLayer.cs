/*
 * Guards the parents area with a simple arithmetic question instead of a fixed PIN. Start fills
 * the intro panel, either generic or tailored to ParentsAreaLayer.PackToBuy, and asks the first
 * question. Each answer is shown, checked against Result and logged to analytics. A right answer
 * tells the parent ParentsAreaLayer after a short pause; a wrong one is shown in red and replaced
 * by a new question.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System.Collections;
using System.Collections.Generic;
using Disney.DMOAnalytics;

public class ParentsAreaPinLayer : MonoBehaviour
{
	/// <summary>
	/// The expected answer to the current question; GeneratePin resets and sets it.
	/// </summary>
	int Result;
	
	void Start()
	{
		GeneratePin();
		transform.Find("InputField/Text").GetComponent<Text>().text = string.Empty;
		Texture2D texture;
		string title, text;
		
		if (ParentsAreaLayer.PackToBuy == null)
		{
			texture = (Texture2D) LanguageManager.Instance.GetTexture("I_Logo");
			title = LanguageManager.Instance.GetTextValue("T_parentsPinIntroTitle");
			text = LanguageManager.Instance.GetTextValue("T_parentsPinIntroText");
			// Localized strings hold a literal backslash-n, which is turned into a real line break
			// here.
			text = text.Replace("\\n", "\n");
		}
		else
		{
			texture = TextureUtils.LoadTextureFromDisk(ParentsAreaLayer.PackToBuy.lockedImagePath, false);
			title = LanguageManager.Instance.GetTextValue("T_parentsPinIntroTitleFromPackText");
			text = LanguageManager.Instance.GetTextValue("T_parentsPinIntroFromPackText");
			text = text.Replace("\\n", "\n");
			text = text.Replace("[PACK_TITLE]", ParentsAreaLayer.PackToBuy.title);
		}
		
		Debug.Log("Title: " + title + "\nInfo: " + text);
		transform.Find("Logo").GetComponent<Image>().SetTexture(texture);
		transform.Find("InfoTitle").GetComponent<Text>().text = title;
		transform.Find("Info").GetComponent<Text>().text = text;
	}
	
	public void OnAnswerSelected(int answer)
	{
		StartCoroutine(OnAnswerSelectedCoroutine(answer));
	}
	
	public IEnumerator OnAnswerSelectedCoroutine(int answer)
	{
        var input = transform.Find("InputField/Text").gameObject;
        var text = input.GetComponent<Text>();
        text.text = answer.ToString();

        Dictionary<string, object> dataDetails = new Dictionary<string, object>();
        dataDetails.Add("button_pressed", "store_button");

        // A correct answer waits 0.5 s and calls OnPinCorrect on the parent; a wrong one waits 1 s
        // before a new question. The analytics event is logged only after that wait.
        if (answer == Result)
        {
            text.color = new Color(0, 97 / 255f, 140 / 255f);
            
            yield return new WaitForSeconds(0.5f);
            
            transform.parent.GetComponent<ParentsAreaLayer>().OnPinCorrect();
            dataDetails.Add("to_location", "success");
        }
        else
        {
            text.color = Color.red;
            
            yield return new WaitForSeconds(1f);
            
            GeneratePin();
            dataDetails.Add("to_location", "fail");
        }

        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("navigation_action", dataDetails);
	}
	
	public void OnBackspacePressed()
	{
		transform.Find("InputField/Text").gameObject.GetComponent<Text>().text = string.Empty;
	}

	void GeneratePin()
	{
		Result = -1;
		
		// Each form has about an even chance. In the addition form num1 and Result are each one of
		// 2, 4, 6 or 8. For example, 6 + ? = 10 has the answer 4.
		int rand = Random.Range(0, 65536) % 100;
		string pin = null;
		
		if (rand < 50)
		{
            int num1 = 2 + ((Random.Range(0, 65536) % 4) * 2);
			Result   = 2 + ((Random.Range(0, 65536) % 4) * 2);
			int num2 = num1 + Result;
			pin = num1 + " + ? = " + num2;
		}
		else
        {
            // num1 is one of 10, 12, 14 or 16, so the modulus num1/2 - 4 runs from 1 to 4. For 10
            // the only answer is 2 (10 - ? = 8). For 16 the answer is 2 to 8, so the result on the
            // right side is always at least 8.
            int num1 = 10 + ((Random.Range(0, 65536) % 4) * 2);

            Result = 2 + ((Random.Range(0, 65536) % (num1 / 2 - 4)) * 2);
			int num2 = num1 - Result;
			pin = num1 + " - ? = " + num2;
		}

        transform.Find("InputField/Text").gameObject.GetComponent<Text>().text = string.Empty;
		transform.Find("Question").gameObject.GetComponent<Text>().text = pin;
	}
}
