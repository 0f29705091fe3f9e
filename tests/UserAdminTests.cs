/*
 * Drives the user administration pages as a signed-in administrator and checks their effects in
 * the database. Each test seeds rows through Db, performs the GET and postback sequence that a
 * browser would, then reads the tables back. The pages cover listing and filtering, single-user
 * editing, departments, roles, role assignment and the picker popup. Names created here are fixed
 * strings, so several tests first delete or check for leftovers from earlier runs.
 */
using System.Text.RegularExpressions;

namespace Kbase.Tests;

public class UserAdminTests
{
    /// <summary>
    /// Collects the text of every element with class "username", which is one entry per listed user
    /// row.
    /// </summary>
    static List<string> Names(string html) => Regex.Matches(html, "class=\"username\">([^<]*)<").Select(m => m.Groups[1].Value).ToList();

    [Fact]
    public async Task UserListCountsFiltersAndDeletesTickedUsers()
    {
        long a = Db.AddUser("list_a", "list_a@example.com"), b = Db.AddUser("list_b");
        // The phone number and department give the tel and department filters something to match
        // on list_a only.
        Db.Exec("update users_users set tel='555-0101', department='仓储部' where uid=@a", ("@a", a));
        // The department is added to users_dept so that it exists as a department for the ddl_dept
        // filter.
        Db.Exec("insert into users_dept(catname) values('仓储部')");
        var web = await Web.SignIn();
        await web.Get("admin/UserLists.aspx");
        // The total shown on the page must equal the full row count of users_users.
        Assert.Equal(Db.Scalar("select count(*) from users_users").ToString(), Regex.Match(web.Html, "lbl_total\">(\\d+)<").Groups[1].Value);

        // Each filter is tried alone and must narrow the list to list_a; "0101" and "list_a@" show
        // that phone and email match on part of the value.
        foreach (var filter in new Dictionary<string, string>[] { new() { ["txt_id"] = a.ToString() }, new() { ["txt_username"] = "list_a" },
            new() { ["txt_tel"] = "0101" }, new() { ["txt_email"] = "list_a@" }, new() { ["ddl_dept"] = "仓储部" } })
        {
            // The page is reloaded for each filter so that earlier filter values are not posted
            // again.
            await web.Get("admin/UserLists.aspx");
            // The search is a link button, so it is triggered through __EVENTTARGET rather than as
            // a submit button.
            filter["__EVENTTARGET"] = "lb_search";
            await web.Submit(null, filter);
            Assert.Equal(new[] { "list_a" }, Names(web.Html));
            Assert.Contains("lbl_total\">1<", web.Html);
        }

        await web.Get("admin/UserLists.aspx");
        // The users to delete are passed as a comma-separated id list in the hidden hf_ids field.
        await web.Submit("btn_del", new() { ["hf_ids"] = $"{a},{b}" });
        Assert.Equal(0L, Db.Scalar("select count(*) from users_users where username in ('list_a','list_b')"));
        Assert.DoesNotContain("list_b", Names(web.Html));
    }

    [Fact]
    public async Task EditUserAddsRefusesTakenNameSavesAndDeletes()
    {
        // Removes a leftover "edited" user, otherwise the add below would hit the name-taken path.
        Db.Exec("delete from users_users where username='edited'");
        var web = await Web.SignIn();
        await web.Get("admin/UserEditUser.aspx");
        await web.Submit("add", new() { ["username"] = "edited", ["password"] = "pw1", ["displayname"] = "新人", ["email"] = "edited@example.com" });
        long uid = (long)Db.Scalar("select uid from users_users where username='edited'");
        // A fresh sign-in with the new password shows the account was stored with a usable
        // password.
        Assert.True((await Web.SignIn("edited", "pw1")).SignedIn);

        await web.Get("admin/UserEditUser.aspx");
        // Adding the same username again must show the name-taken message and leave exactly one
        // row.
        await web.Submit("add", new() { ["username"] = "edited", ["password"] = "x" });
        Assert.Contains("用户名存在", web.Html);
        Assert.Equal(1L, Db.Scalar("select count(*) from users_users where username='edited'"));

        // The doubled quote is SQL escaping, so the stored avatar path contains one apostrophe.
        Db.Exec("update users_users set avtor='/uploads/o''neil.jpg' where uid=@u", ("@u", uid));
        await web.Get($"admin/UserEditUser.aspx?id={uid}");
        Assert.Contains("value=\"新人\"", web.Html);
        Assert.Contains("ResetImg('/uploads/o\\u0027neil.jpg',", web.Html);
        await web.Submit("update", new() { ["title"] = "工程师", ["mobile"] = "139" });
        Assert.Equal("工程师", Db.Scalar("select title from users_users where uid=@u", ("@u", uid)));
        Assert.Equal("139", Db.Scalar("select mobile from users_users where uid=@u", ("@u", uid)));

        await web.Get($"admin/UserEditUser.aspx?id={uid}");
        await web.Submit("del");
        Assert.Equal(0L, Db.Scalar("select count(*) from users_users where uid=@u", ("@u", uid)));
    }

    [Fact]
    public async Task DepartmentsAreAddedOrderedDeletedRebuiltAndUsersMoved()
    {
        var web = await Web.SignIn();
        await web.Get("admin/UserDept.aspx");
        await web.Submit("btn_save", new() { ["txt_catname"] = "研发部", ["txt_orderid"] = "5" });
        // max(id) takes the newest row in case an earlier run left a department of the same name.
        long id = (long)Db.Scalar("select max(id) from users_dept where catname='研发部'");

        await web.Get("admin/UserDept.aspx");
        // Finds the list row whose hidden hf_id holds this id, takes the control name prefix of
        // that row, and adds txt_orderid to address the order box of the same row.
        string box = Regex.Match(web.Html, "name=\"(lv_lists[^\"]*)hf_id\" value=\"" + id + "\"").Groups[1].Value + "txt_orderid";
        await web.Submit(null, new() { ["__EVENTTARGET"] = web.Name("lb_update_order"), [box] = "9" });
        // The order value is compared as a double, so the test does not depend on the numeric type
        // the column returns.
        Assert.Equal(9.0, Convert.ToDouble(Db.Scalar("select orderid from users_dept where id=@i", ("@i", id))));

        await web.Submit("btn_del", new() { ["hf_ids"] = id.ToString() });
        Assert.Equal(0L, Db.Scalar("select count(*) from users_dept where id=@i", ("@i", id)));

        long u = Db.AddUser("mover");
        Db.Exec("insert into users_dept(catname) values('市场部')");
        // The uid list includes the non-numeric entry "x", and the move must still apply to the
        // valid uid.
        await web.Get($"admin/UserMoveDept.aspx?uids={u},x");
        await web.Submit("Button1", new() { ["ddl_dept"] = "市场部" });
        Assert.Equal("市场部", Db.Scalar("select department from users_users where uid=@u", ("@u", u)));

        // The mover now holds a department that is not in users_dept, and nobody holds 市场部 any
        // more.
        Db.Exec("update users_users set department='后勤部' where uid=@u", ("@u", u));
        await web.Get("admin/UserDeptReset.aspx");
        // The reset rebuilds users_dept from the departments users actually hold, so 后勤部 appears
        // and 市场部 disappears.
        await web.Submit("Button2");
        var depts = Db.Scalar("select group_concat(catname) from users_dept").ToString().Split(',');
        Assert.Contains("后勤部", depts);
        Assert.DoesNotContain("市场部", depts);
    }

    [Fact]
    public async Task RolesAreAddedDeletedAndListedWithTheirUsers()
    {
        // Clears a leftover role so that the single-id Scalar below finds exactly the new row.
        Db.Exec("delete from users_roles where rolename='editors'");
        var web = await Web.SignIn();
        await web.Get("admin/UserRoles.aspx");
        await web.Submit("btn_save", new() { ["txt_catname"] = "editors", ["txt_roletype"] = "kb" });
        long rid = (long)Db.Scalar("select id from users_roles where rolename='editors'");

        // AddUser's third argument puts the user into the named role, which creates a
        // users_usersinroles row.
        long uid = Db.AddUser("editor1", "", "editors");
        await web.Get("admin/UserQuery.aspx?name=editors");
        Assert.Contains("editor1", web.Html);
        // The role query page shows the member and a member count of 1.
        Assert.Contains("共 1 人", web.Html);
        long membership = (long)Db.Scalar("select id from users_usersinroles where uid=@u", ("@u", uid));
        // A plain GET with the membership id is enough to remove the user from the role.
        await web.Get($"admin/UserRemoveRole.aspx?id={membership}");
        Assert.Equal(0L, Db.Scalar("select count(*) from users_usersinroles where uid=@u", ("@u", uid)));

        await web.Get("admin/UserRoles.aspx");
        await web.Submit("btn_del", new() { ["hf_ids"] = rid.ToString() });
        Assert.Equal(0L, Db.Scalar("select count(*) from users_roles where rolename='editors'"));
    }

    [Fact]
    public async Task SetRightShowsAndSavesOneUsersRolesAndAddsOrResetsForSeveral()
    {
        // Each role is inserted only if it is missing, so repeated runs do not create duplicate
        // role names.
        foreach (var r in new[] { "r_one", "r_two" })
            if ((long)Db.Scalar("select count(*) from users_roles where rolename=@r", ("@r", r)) == 0)
                Db.Exec("insert into users_roles(rolename) values(@r)", ("@r", r));
        long a = Db.AddUser("right_a", "", "r_one"), b = Db.AddUser("right_b", "", "r_two");
        var web = await Web.SignIn();
        await web.Get($"admin/Users_SetRight.aspx?id={a}");
        // The page's script places the user's current role into the right-hand "chosen" list box.
        Assert.Contains("AddListItem( document.getElementById('ctlRoles_rightlstbox') ,'r_one', 'r_one')", web.Html);
        // The ctlRoles field lists the chosen roles as value, tab, text, newline; on a single user
        // this replaces the roles, leaving only r_two.
        await web.Submit("Button1", new() { ["ctlRoles"] = "r_two\tr_two\n" });
        Assert.Equal("r_two", Db.Scalar("select group_concat(rolename) from users_usersinroles where uid=@u", ("@u", a)));

        await web.Get($"admin/Users_SetRight.aspx?uids={a},{b}");
        // With several uids, Button1 adds the roles: b keeps r_two and gains r_one, giving two
        // memberships.
        await web.Submit("Button1", new() { ["ctlRoles"] = "r_one\tr_one\n" });
        Assert.Equal(2L, Db.Scalar("select count(*) from users_usersinroles where uid=@u", ("@u", b)));
        await web.Get($"admin/Users_SetRight.aspx?uids={a},{b}");
        // The "reset" button replaces roles instead of adding them, so both users end with r_one
        // only; a loses r_two and r_two again.
        await web.Submit("reset", new() { ["ctlRoles"] = "r_one\tr_one\n" });
        Assert.Equal("r_one", Db.Scalar("select group_concat(rolename) from users_usersinroles where uid=@u", ("@u", a)));
        Assert.Equal("r_one", Db.Scalar("select group_concat(rolename) from users_usersinroles where uid=@u", ("@u", b)));
    }

    [Fact]
    public async Task PopupPicksRolesOrUsersWithSearch()
    {
        Db.AddUser("popup_user");
        var web = await Web.SignIn();
        // type=group lists roles, including administrators; type=user lists user names.
        await web.Get("portal/Popup.aspx?type=group");
        Assert.Contains("<option value=\"administrators\">", web.Html);
        await web.Get("portal/Popup.aspx?type=user");
        // The search keeps only names matching "popup_", which removes "admin" from the options.
        await web.Submit("Search", new() { ["txtAD"] = "popup_" });
        Assert.Contains("<option value=\"popup_user\">", web.Html);
        Assert.DoesNotContain("<option value=\"admin\">", web.Html);
        // BhMover1 carries the picked entries in the same value, tab, text, newline form as
        // ctlRoles.
        await web.Submit("Close", new() { ["BhMover1"] = "popup_user\tpopup_user\nO'Neil\tO'Neil\n" });
        Assert.Contains("parent.addValue('popup_user,O\\u0027Neil,')", web.Html);
    }
}
