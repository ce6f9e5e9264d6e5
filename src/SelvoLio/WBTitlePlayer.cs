/*
 * Builds a scrolling credits list from a text file in streaming assets, then scrolls it down and
 * moves to another scene. Awake clones a template block for each "name: role, role" line, or a
 * matching custom object, and hides the templates. Update scrolls at a fixed rate and calls Close
 * on a key press or at the bottom.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Services;


namespace SelvoLio
{
	public class WBTitlePlayer : MonoBehaviour
	{
		public GameObject blockSource;
		public ScrollRect scrollRect;

		private float runTimeout;
		public float speed = 0.015f;
		public string nextScene = "mainmenu";
		public string[] customTags = new string[0];
		public GameObject[] customSources = new GameObject[0];
		/// <summary>
		/// Awake replaces "{lang}" with "en" only.
		/// </summary>
		private string filePath = "translations/{lang}/titles.txt";

		public void Awake ()
		{
			// Read File
			string path = filePath.Replace ("{lang}", "en");
			string[] lines = BetterStreamingAssets.ReadAllLines(path);
			
			
			// Generate all titles pairs
			foreach(string _line in lines)
			{				
				string line = _line.Trim();
				if(!string.IsNullOrEmpty(line))
				{
					// "Art: A, B" gives left "Art" and right "A" and "B" on separate lines; a line
					// with no colon gets an empty right side, and text after a second colon is
					// dropped.
					string[] parts = line.Split(':');
					if(parts.Length == 1)
						parts = new string[]{ parts[0], string.Empty };
					
					parts[0] = parts[0].Trim();
					parts[1] = parts[1].Trim();
					
					// A first part listed in customTags clones the custom source at the same
					// index, so both arrays must line up.
					if(System.Array.IndexOf(customTags, parts[0]) < 0)
					{
						GameObject obj = Instantiate(blockSource);
						obj.transform.GetComponent<RectTransform>().SetParent(blockSource.transform.parent.GetComponent<RectTransform>());
						
						obj.transform.Find("left").GetComponent<Text>().text = parts[0];
						
						string[] roles = parts[1].Split(',');
						for(int a = 0; a < roles.Length; a ++)
							roles[a] = roles[a].Trim();
						
						obj.transform.Find("right").GetComponent<Text>().text = string.Join("\n", roles);
					}
					else
					{
						int index = System.Array.IndexOf(customTags, parts[0]);
						GameObject obj = Instantiate(customSources[index]);
						obj.transform.GetComponent<RectTransform>().SetParent(customSources[index].transform.parent.GetComponent<RectTransform>());
					}
				}
			}
			
			
			// Hide the source object
			blockSource.SetActive(false);
			for(int a = 0; a < customSources.Length; a ++)
				customSources[a].SetActive(false);
			
			// Reset Scroll
			scrollRect.verticalNormalizedPosition = 1.0f;
		}
		public void Update ()
		{
			runTimeout += Time.deltaTime;
			
			// Key presses are ignored for the first two seconds.
			if(Input.anyKeyDown && runTimeout > 2.0f)
				Close();
			
			// At speed 0.015 from position 1, the bottom is reached after about 67 seconds,
			// whatever the list length.
			if(scrollRect.verticalNormalizedPosition > 0.0f)
				scrollRect.verticalNormalizedPosition -= Time.deltaTime * speed;
			
			if(scrollRect.verticalNormalizedPosition <= 0.0f && runTimeout > 1.0f)
				Close ();
		}
		public void Close ()
		{
			if(enabled)
			{
				// Disabling stops Update, so the scene load is requested only once.
				enabled = false;
				if(PreloaderService.instance != null)
					PreloaderService.instance.LoadScene(nextScene, true, true);
			}
		}
	}
}
