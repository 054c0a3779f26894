using UnityEngine;

public class CharClassSpecification {
	public string classImageName;
	public string className;
}
