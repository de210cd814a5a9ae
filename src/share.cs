/// <summary>
/// Static helpers that build a share text from localized messages and pass it to
/// SocialConnector.SocialConnector.Share. Where one applies, they add a link from apiController
/// based on a dungeon id, the player's own id or a search word, and an image path where one is
/// given. openCardURL and openAvatarCardURL both log their link first, and openSendID shares only
/// the given id and pw as text, with no link.
/// </summary>
public static class share {
    public static void openPlayURL(string path, dungeonCard card){
        SocialConnector.SocialConnector.Share(GM.message[21]+ " " + GM.message[304] + " " , apiController.getShareUrlFromDungeonId(card.id), path );
    }

    public static void openCardURL(dungeonCard card){
        UnityEngine.Debug.Log("URL " +  apiController.getShareUrlFromDungeonId(card.id)); 
        SocialConnector.SocialConnector.Share(GM.message[303] + " " + GM.message[304] + " ", apiController.getShareUrlFromDungeonId(card.id) );
    }

    public static void openAvatarCardURL(avatarCard card){
        UnityEngine.Debug.Log("URL " +  apiController.getShareUrlFromDungeonId(card.id));
        SocialConnector.SocialConnector.Share(GM.message[303] + " " + GM.message[304] + " ", apiController.getShareUrlFromDungeonId(card.id) );
    }

    public static void openMapURL(string path){
        SocialConnector.SocialConnector.Share(GM.message[305] + " " + GM.message[304] + " ", "http://share.example", path );
    }

    public static void openMyDungeonList(){
        SocialConnector.SocialConnector.Share(GM.message[304] + " ", apiController.getShareUrlFromUserId(GM.MyData.GetMyId()) );
    }

    public static void openSearchURL(string word, string path){
        SocialConnector.SocialConnector.Share(GM.message[306] + " [" + word + "]" + "  "+ GM.message[304] + " ", apiController.getShareUrl(word) );
    }

    public static void openSendID(string id, string pw){
        SocialConnector.SocialConnector.Share("BQM  \n" + "ID:" + id + "\nPW:" + pw );
    }
}
