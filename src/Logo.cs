/*
 * Hides the cursor, then loads the Title scene after six seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Logo : MonoBehaviour
{
	void Start ()
	{
		Cursor.visible = false;
		Invoke ("ToTitle", 6f);
	}
	void Update () {
	}
	void ToTitle(){ 
		SceneManager.LoadScene ("Title");
	}
}
