public enum SoundEffectType {
	UI_Interface1 = Sounds.Game_Again,              // continue / play again
	UI_Interface2 = Sounds.Game_Quit,               // leave the game
	UI_Purchase = Sounds.Stickers_Title,            // go to the sticker book
	Alert_WrongAnswer = Sounds.Game_TryAgain,       // game over with no score
	Interface_WellDoneSticker = Sounds.Game_Sticker, // a new sticker is awarded
	Interface_WellDone = Sounds.Game_NextActivity   // well done, all stickers owned
}
