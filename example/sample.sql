INSERT INTO RevitParameter (Id, NameInRevit) VALUES (1, 'Recipe'), (2, 'Mark'), (3, 'Length'), (4, 'Comments'), (5, 'Fire Rating');
INSERT INTO Book (Id, Name, RecipeParameterId) VALUES (1, 'Walls', 1);
-- Two recipes share the key W1.
INSERT INTO Recipe (Id, BookId, Key) VALUES (1, 1, 'W1'), (2, 1, 'W1'), (3, 1, 'W2');
INSERT INTO RecipeRevitParameter (RecipeId, RevitParameterId, Mandatory) VALUES
    (1, 2, 1), (1, 4, 0),
    (2, 3, 1), (2, 2, 1),
    (3, 5, 1);
