/// <summary>
/// Converts between the SWORD, SHIELD and BODY category ids and their display names; any unknown id
/// or name falls back to BODY.
/// </summary>
public class AvatarType {
	public const int SWORD = 0;
	public const int SHIELD = 1;
	public const int BODY = 2;
	
	public static string GetCategoryName(int id){
	    if  (id == SWORD){
			return "剑";
		}else if (SHIELD == id){
			return "盾";
		}
		return "身体";
	}
	
	public static int GetCategoryType(string type_name){
		if ("剑" == type_name){
			return SWORD;
		}else if ("盾" == type_name){
			return SHIELD;
		}
		return BODY;
	}
}
