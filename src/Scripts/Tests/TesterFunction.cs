/*
 * Advances Localization.language to the next known language, wrapping to the first; an unknown
 * current language also gives the first entry.
 */
using UnityEngine;

public class TesterFunctions : MonoBehaviour {


	public void ChangeLanguage(){
		int i = 0;
		i = 0;
		for (i = 0; i < Localization.knownLanguages.Length; i++) {
			if(Localization.knownLanguages[i]==Localization.language){
				i++;
				break;
			}
		}


		if(i>=Localization.knownLanguages.Length)
			i = 0;
		Localization.language = Localization.knownLanguages[i];
	}
}
