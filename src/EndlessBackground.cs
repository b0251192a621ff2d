using UnityEngine;
using System.Collections.Generic;

public class EndlessBackground : UVSlider
{
	// One texture per wolf grade, grade 1 first.
	[SerializeField]
	List<Texture> textures;

	public void ChangeTo(int grade)
	{
		renderer.material.mainTexture = textures[grade - 1];
	}
}
