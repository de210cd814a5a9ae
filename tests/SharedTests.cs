using Xunit;

// Shared screen parts: the banned-word check of names and comments.
public class SharedTests
{
    [Fact]
    public void WordCheckRefusesAListedWordAndPassesACleanName()
    {
        // as makeWinUser.checkNameChange and makeWinDetail.checkAllInput use it
        Assert.False(new ngword("勇者傻逼").result);
        Assert.False(new ngword("Big S h I t").result);
        Assert.True(new ngword("冒险家A").result);
    }
}
