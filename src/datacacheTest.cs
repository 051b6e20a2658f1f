/*
 * Exercises DataSave by setting three keys and logging them, checking for a key left from an
 * earlier run, then pushing, clearing the cache and reading, and finally pulling and reading
 * again. Promise failures go to Debug.LogError. It also stores a null value and schedules a
 * Sequence of repeated Sets.
 */
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools;
using UnityEngine;

public class datacacheTest : MonoBehaviour
{
    void Start ()
    {
        MyClass mc = new MyClass(true, "Tessssst");

        DataSave.Set<MyClass>("key_test", mc);
        DataSave.Set<MyClass>("key_test2", new MyClass(true, "Tessssst"));
        DataSave.Set<MyClass>("key_test3", new MyClass(true, "Tessssst"));
        
        Debug.Log("PRE PULL TEST_KEY DATA → " + DataSave.Get<MyClass>("key_test"));
        Debug.Log("PRE PULL TEST_KEY DATA → " + DataSave.Get<MyClass>("key_test2"));
        Debug.Log("PRE PULL TEST_KEY DATA → " + DataSave.Get<MyClass>("key_test3"));
        
        // SHOULD_BE_HERE is only set further down this method, so a true result here means the
        // value survived from an earlier run; otherwise the log ends in " but it's not".
        Debug.Log("EXIST FROM CACHE → " + (DataSave.Exist("SHOULD_BE_HERE") ? DataSave.Get<MyClass>("SHOULD_BE_HERE").ToString() : " but it's not"));

        MyClass toCloud = new MyClass(false, "SHOULD BE PRIVATE");
        DataSave.Set<MyClass>("SHOULD_BE_HERE", toCloud);
        
        DataSave.Push().Then(a =>
            {
                // The cache is emptied before the reads below, so they show what Get and Exist
                // return once the pushed data is no longer cached locally.
                DataSave.ClearCache();
        
                Debug.Log("PUSH → ok");
                Debug.Log("TEST_KEY EXIST → " + DataSave.Exist("key_test"));
                Debug.Log("TEST_KEY DATA → " + DataSave.Get<MyClass>("key_test"));
        
                // Pull starts only after Push resolves, and each promise has its own Catch.
                DataSave.Pull().Then(c =>
                    {
                        Debug.Log("PULL → ok");
                        Debug.Log("POST PULL TEST_KEY EXIST → " + DataSave.Exist("key_test"));
                        Debug.Log("POST PULL TEST_KEY DATA → " + DataSave.Get<MyClass>("key_test"));
                        Debug.Log("POST PULL TEST_KEY DATA → " + DataSave.Get<MyClass>("key_test2"));
                        Debug.Log("POST PULL TEST_KEY DATA → " + DataSave.Get<MyClass>("key_test3"));
                    })
                   .Catch(Debug.LogError);
            })
           .Catch(Debug.LogError);
        
        DataSave.ClearCache();
        DataSave.Set<MyClass>("test_null", null);
        
        Debug.Log("TEST NULL →" + DataSave.Exist("test_null"));
        Debug.Log("TEST NULL DATA →" + DataSave.Get<MyClass>("test_null"));


        int i = 1;

        Sequence.Create()
               .AddDelay(30)
               .AddSequence(
                    Sequence.Create()
                           .AddAction(() =>
                                {
                                    // The loop writes "test_push" ten times with values 1 through
                                    // 10, so the last stored value is 10; i is captured by the
                                    // closure, so a second run would skip the loop.
                                    while (i <= 10)
                                    {
                                        DataSave.Set("test_push", i);
                                        i += 1;
                                    }
                                }) 
                               ) 
               .AddSequence(Sequence.Create()
                                   .AddAction(() =>
                                        {
                                            // The key is first set to 1, then overwritten with 2
                                            // after AddRealTimeDelay(31).
                                            DataSave.Set("test_push_date_time", 1);
                                        })
                                   .AddRealTimeDelay(31)
                                   .AddAction(() =>
                                        {
                                            DataSave.Set("test_push_date_time", 2);
                                        }))
               .Run();

    }
}
