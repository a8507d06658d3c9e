/*
 * Chooses which string tables the game uses: English by default, Russian only when need_rus is set
 * and the system language is Russian. language and units_names are pointed at the chosen arrays,
 * so code reading them sees the choice. Entries 19 and 20 of the chosen table are overwritten with
 * multi-line help text joined by Environment.NewLine.
 */
using UnityEngine;
using System;

  public class localise : MonoBehaviour {
      public string[] language;
	  public string[] units_names;
	  public string[] Russian;
	  public string[] Russian_units;
      public string[] English;
	  public string[] English_units;
	  public bool need_rus;
  void Start()
  {
	  // Index 19 holds instructions for creating a block and 20 for removing one, so each table
	  // needs at least 21 entries or these writes throw.
	  English[19] = "In order for create a unit"+Environment.NewLine+"1. Select it from the list by clicking on it."+Environment.NewLine+"2. Click on the desired anchor, will preview the unit."+Environment.NewLine+"3. Click to create";
	  English[20] = "To remove the block."+Environment.NewLine+"1. Go to erasing mode by pressing the Erasing button"+Environment.NewLine+"2. Click the unit you selected, unit painted in red color."+Environment.NewLine+"3. Click Erase";
	  // Arrays are references, so language shares English rather than copying it.
	  language = English;
	  units_names = English_units;
		  if(need_rus)
		  if(Application.systemLanguage == SystemLanguage.Russian)
		  {
			  Russian[19] = "Для того чтобы создать блок."+Environment.NewLine+"1. Выберете его из списка нажав на него."+Environment.NewLine+"2. Нажмите на нужный вам якорь, появится силуэт блока."+Environment.NewLine+"3. Нажмите кнопку создать";
			  Russian[20] = "Для того чтобы удалить блок."+Environment.NewLine+"1. Перейдите в режим удаления, нажав на кнопку Удаление"+Environment.NewLine+"2. Нажмите на нужный вам блок, блок окрасится в красный цвет."+Environment.NewLine+"3. Нажмите кнопку Убрать";
		  language = Russian;
		  units_names = Russian_units;
	  }
  }
  void Update () {
  }
}
