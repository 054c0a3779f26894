using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Boxit2;
using Boxit2.Complex_Requests;
using Boxit2.Responses;
using UnityEngine;
using Xunit;

[Collection("Shared state")]
public class CloudTests {
	private const string SLOT1 = "tactics_maiden_dropbox1.sav";

	[Fact]
	public void DropboxSyncAtStartPullsPushesAndStartsWithoutTheService() {
		string remote = PlaySession.NewDataDir(), a = PlaySession.NewDataDir(), b = PlaySession.NewDataDir();
		using DropboxService service = new DropboxService(0, remote);
		string url = "http://127.0.0.1:" + service.port;
		File.WriteAllText(Path.Combine(a, SLOT1), "one");
		File.WriteAllText(Path.Combine(a, "tactics_maiden_dropbox4.sav"), "four");
		// Each session is only started and disposed, which runs the startup sync: a pushes its two
		// slots and b pulls them.
		using (new PlaySession(a, "Android", "--dropbox", url)) {
		}
		using (new PlaySession(b, "Android", "--dropbox", url)) {
		}
		Assert.Equal("one", File.ReadAllText(Path.Combine(b, SLOT1)));
		Assert.Equal("four", File.ReadAllText(Path.Combine(b, "tactics_maiden_dropbox4.sav")));

		File.WriteAllText(Path.Combine(b, SLOT1), "one changed");
		// Moving b's write time a minute ahead makes its copy the newer one, so the next start
		// pushes it.
		File.SetLastWriteTime(Path.Combine(b, SLOT1), DateTime.Now.AddMinutes(1));
		using (new PlaySession(b, "Android", "--dropbox", url)) {
		}
		Assert.Equal("one changed", File.ReadAllText(Path.Combine(remote, SLOT1)));

		// With the service stopped, the game still reaches the main menu and a's slot keeps its
		// old content.
		service.Stop();
		using (PlaySession s = new PlaySession(a, "Android", "--dropbox", url)) {
			Assert.Contains("text \"New Campaign\"", s.Screen);
		}
		Assert.Equal("one", File.ReadAllText(Path.Combine(a, SLOT1)));
	}

	[Fact]
	public void CloudSlotsAreSavedLoadedAndDeletedOnTheSaveScreen() {
		string data = PlaySession.NewDataDir();
		string slot = Path.Combine(data, "icloud", "tactics_maiden_icloud1.sav");
		// On the IPhonePlayer platform cloud slots are files in the icloud folder of the data
		// directory.
		using (PlaySession s = PlaySession.Camp("The Border War", data, "IPhonePlayer").Taps("sprite icon_save.png", "Cloud", "[ Empty ]")) {
			Assert.Contains("text \"#1   Won: 0   Silver: 1000", s.Screen);
			Assert.True(File.Exists(slot));
			// Xavi's hire is undone by loading the cloud slot, which brings silver back to 1000.
			s.Taps("Cancel", "sprite panel_camp.png frame 3", "Priest   Lv.1   Xavi", "\"Yes\"", "Back", "sprite icon_load.png", "Cloud", "#1 ");
			Assert.Contains("text \"Silver: 1000\"", s.Screen);
			s.Taps("sprite icon_load.png", "Cloud", "Delete", "#1 ", "\"Yes\"");
			Assert.False(File.Exists(slot));
		}
		string remote = PlaySession.NewDataDir(), local = PlaySession.NewDataDir();
		using DropboxService service = new DropboxService(0, remote);
		string url = "http://127.0.0.1:" + service.port;
		using (PlaySession s = PlaySession.Camp("The Border War", local, "Android", "--dropbox", url).Taps("sprite icon_save.png", "Cloud", "[ Empty ]")) {
		}
		// Saving to the cloud writes the local copy at once, and the remote copy appears only
		// after the next start syncs it.
		Assert.True(File.Exists(Path.Combine(local, SLOT1)));
		using (new PlaySession(local, "Android", "--dropbox", url)) {
		}
		Assert.True(File.Exists(Path.Combine(remote, SLOT1)));
	}

	[Fact]
	public void DeletingACloudSlotRemovesTheLocalAndTheRemoteCopy() {
		string remote = PlaySession.NewDataDir();
		using DropboxService service = new DropboxService(0, remote);
		Application.persistentDataPath = PlaySession.NewDataDir();
		SystemRegistry reg = new SystemRegistry();
		reg.gameSavesList = new GameSavesList();
		reg.pm = new ManagerPersistency(reg);
		BoxitClient client = new BoxitClient();
		client.baseUrl = "http://127.0.0.1:" + service.port;
		reg.myCloud = new BoxitWrapper(reg, client);
		GameOptions.cloud = GameOptions.CLOUD_DROPBOX;
		File.WriteAllText(Path.Combine(remote, SLOT1), "x");
		// The pull brings the remote file into the local data path, so the deletion must remove
		// both copies.
		reg.myCloud.SynchronizePull(true);
		Assert.True(reg.myCloud.ExistsFile(SLOT1));
		reg.pm.Delete(GameSavesList.MODE_CLOUD, 1);
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, SLOT1)));
		Assert.False(File.Exists(Path.Combine(remote, SLOT1)));

		ICloudPlugin.folder = PlaySession.NewDataDir();
		reg.myCloud = new ICloudWrapper();
		GameOptions.cloud = GameOptions.CLOUD_ICLOUD;
		reg.myCloud.SaveToCloudFile("tactics_maiden_icloud2.sav", new byte[] { 1 });
		Assert.True(File.Exists(Path.Combine(ICloudPlugin.folder, "tactics_maiden_icloud2.sav")));
		reg.pm.Delete(GameSavesList.MODE_CLOUD, 2);
		Assert.False(reg.myCloud.ExistsFile("tactics_maiden_icloud2.sav"));
		Assert.Null(reg.pm.GetGameSavesEntryFromCloudFile("tactics_maiden_icloud2.sav"));
		// Restores the cloud choice that other tests start with.
		GameOptions.cloud = GameOptions.CLOUD_DROPBOX;
	}

	[Fact]
	public void SyncMapTheNewerSideWins() {
		string remote = PlaySession.NewDataDir();
		using DropboxService service = new DropboxService(0, remote);
		Application.persistentDataPath = PlaySession.NewDataDir();
		BoxitClient client = new BoxitClient();
		client.baseUrl = "http://127.0.0.1:" + service.port;
		// A new SyncMap starts at year 1900, so any real file counts as newer.
		Assert.Equal(1900, new SyncMap().LatestTime.Year);

		string local = Path.Combine(Application.persistentDataPath, SLOT1);
		File.WriteAllText(local, "old");
		// The local copy is dated 2000 and the remote one was just written. The first pass
		// downloads it, and the second finds nothing to change.
		File.SetLastWriteTime(local, new DateTime(2000, 1, 1));
		File.WriteAllText(Path.Combine(remote, SLOT1), "new");
		List<SyncResultEnum> results = new List<SyncResultEnum>();
		for (int i = 0; i < 2; i++) {
			SyncMap map = new SyncMap();
			map.localPath = SLOT1;
			map.localFile = new FileInfo(local);
			map.remotePath = "/" + SLOT1;
			map.success = (id, m, r) => results.Add(r);
			client.Sync(map);
		}
		Assert.Equal(new[] { SyncResultEnum.Downloaded, SyncResultEnum.NoChange }, results);
		Assert.Equal("new", File.ReadAllText(local));
	}

	[Fact]
	public void ParameterCollectionKeepsTheFirstValueAndPrintsHeadersThenFields() {
		ParameterCollection p = new ParameterCollection();
		Assert.Equal(string.Empty, p.ToString());
		p.AddField("a", "1");
		p.AddField("a", "2");
		p.AddHeader("H", "x");
		p.AddHeader("H", "y");
		p.AddField("b", "3");
		// Repeated names keep their first value, headers print before fields, and fields are
		// joined by "&". An empty collection prints as an empty string.
		Assert.Equal("&header H=xfield a=1&field b=3", p.ToString());
	}

	[Fact]
	public void SavingIntoTheCloudOffersTheFirstFreeSlot() {
		GameSavesList list = new GameSavesList();
		// Slots 1 and 3 are taken, so saving offers the free slot 2 first as "[ Empty ]", while
		// loading lists only the two saves.
		list.AddOrChangeEntry(null, GameSavesList.MODE_CLOUD, 1, 5, "t", "c", 0, 0, 0, 0, 0, 0);
		list.AddOrChangeEntry(null, GameSavesList.MODE_CLOUD, 3, 6, "t", "c", 0, 0, 0, 0, 0, 0);
		FlexList save = list.GetSaveGames(GameSavesList.MODE_SAVE, GameSavesList.MODE_CLOUD);
		Assert.Equal(3, save.Count);
		Assert.Equal(2, ((GameSavesEntry)save[0]).fileId);
		Assert.Equal("[ Empty ]", ((GameSavesEntry)save[0]).content);
		Assert.Equal(2, list.GetSaveGames(GameSavesList.MODE_LOAD, GameSavesList.MODE_CLOUD).Count);
		for (int id = 1; id <= 20; id++) {
			list.AddOrChangeEntry(null, GameSavesList.MODE_CLOUD, id, id, "t", "c", 0, 0, 0, 0, 0, 0);
		}
		// With all 20 slots used, no empty slot is offered.
		Assert.Equal(20, list.GetSaveGames(GameSavesList.MODE_SAVE, GameSavesList.MODE_CLOUD).Count);
	}

	private static string Trace(Func<List<string>, BoxitRequest, IEnumerator> job) {
		List<string> t = new List<string>();
		// MoveNext is called until the coroutine ends, so the request runs without a frame loop.
		// The request's own removal callback also writes "rm".
		IEnumerator steps = job(t, new BoxitRequest(r => t.Add("rm")));
		while (steps.MoveNext()) {
		}
		return string.Join(",", t);
	}

	[Fact]
	public void BoxitRequestsReachSuccessAndFailure() {
		string remote = PlaySession.NewDataDir();
		using DropboxService service = new DropboxService(0, remote);
		Application.persistentDataPath = PlaySession.NewDataDir();
		string url = "http://127.0.0.1:" + service.port + "/2/files/";
		// The arg query carries the escaped JSON path, once for the file that exists and once for
		// a missing one.
		string found = "?arg=" + Uri.EscapeDataString("{\"path\":\"/a.png\"}"), missing = "?arg=" + Uri.EscapeDataString("{\"path\":\"/none\"}");
		File.WriteAllBytes(Path.Combine(remote, "a.png"), new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 7, 0, 0, 0, 5 });
		Action<string> log = m => { };

		// A download reports progress 0 and 1, then success, then removal, and finally -1. With
		// false as the fourth argument the same file gives only a warning. A missing file reports
		// -1 before failing.
		Assert.Equal("p0,p1,ok a.png,rm,p-1", Trace((t, r) => r.DownloadFile(url + "download" + found, "/a.png", "a.png", true, (id, s) => t.Add("ok " + s), (id, p) => t.Add("p" + p), (id, m) => t.Add("warn"), (id, m) => t.Add("fail"), log, x => t.Add("rm"))));
		Assert.Equal("warn,rm", Trace((t, r) => r.DownloadFile(url + "download" + found, "/a.png", "a.png", false, (id, s) => t.Add("ok"), (id, p) => t.Add("p" + p), (id, m) => t.Add("warn"), (id, m) => t.Add("fail"), log, x => t.Add("rm"))));
		Assert.Equal("p0,p1,p-1,fail,rm", Trace((t, r) => r.DownloadFile(url + "download" + missing, "/none", "b.png", true, (id, s) => t.Add("ok"), (id, p) => t.Add("p" + p), (id, m) => t.Add("warn"), (id, m) => t.Add("fail"), log, x => t.Add("rm"))));

		Assert.Equal("p0,p1,ok 7x5,rm,p-1", Trace((t, r) => r.DownloadThumbnail(url + "get_thumbnail" + found, "/a.png", 1, 1, (id, tex) => t.Add("ok " + tex.width + "x" + tex.height), (id, p) => t.Add("p" + p), (id, m) => t.Add("fail"), log, x => t.Add("rm"))));
		Assert.Equal("p0,p1,fail,rm", Trace((t, r) => r.DownloadThumbnail(url + "get_thumbnail" + missing, "/none", 1, 1, (id, tex) => t.Add("ok"), (id, p) => t.Add("p" + p), (id, m) => t.Add("fail"), log, x => t.Add("rm"))));

		ParameterCollection json = new ParameterCollection();
		json.AddHeader("Content-Type", "application/json");
		// Metadata for a.png reports a file of the 24 bytes written above. A missing path fails
		// with 409 Conflict, and null parameters fail with id -1 and no removal callback.
		Assert.Equal("ok file 24,rm", Trace((t, r) => r.Post<Metadata>(url + "get_metadata", json, "{\"path\":\"/a.png\"}", (id, m) => t.Add("ok " + m.tag + " " + m.size), (id, m) => t.Add("fail"), log, x => t.Add("rm"))));
		Assert.Equal("fail 409 Conflict -- path/not_found/,rm", Trace((t, r) => r.Post<Metadata>(url + "get_metadata", json, "{\"path\":\"/none\"}", (id, m) => t.Add("ok"), (id, m) => t.Add("fail " + m.Replace("{\"error_summary\": \"", "").Split('"')[0]), log, x => t.Add("rm"))));
		Assert.Equal("fail -1", Trace((t, r) => r.Post<Metadata>(url + "get_metadata", null, null, (id, m) => t.Add("ok"), (id, m) => t.Add("fail " + id), log, x => t.Add("rm"))));

		ParameterCollection up = new ParameterCollection();
		up.AddHeader("Dropbox-API-Arg", "{\"path\":\"/up.png\"}");
		// The upload creates up.png remotely. An upload into the missing folder /no fails after
		// progress -1.
		Assert.Equal("p0,p1,ok file up.png,rm,p-1", Trace((t, r) => r.UploadFile(url + "upload", up, "a.png", "/up.png", (id, m) => t.Add("ok " + m.tag + " " + m.name), (id, p) => t.Add("p" + p), (id, m) => t.Add("fail"), log, x => t.Add("rm"))));
		Assert.True(File.Exists(Path.Combine(remote, "up.png")));
		ParameterCollection upMissing = new ParameterCollection();
		upMissing.AddHeader("Dropbox-API-Arg", "{\"path\":\"/no/up.png\"}");
		Assert.Equal("p0,p1,p-1,fail,rm", Trace((t, r) => r.UploadFile(url + "upload", upMissing, "a.png", "/no/up.png", (id, m) => t.Add("ok"), (id, p) => t.Add("p" + p), (id, m) => t.Add("fail"), log, x => t.Add("rm"))));
	}
}
